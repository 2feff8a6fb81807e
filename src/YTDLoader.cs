/*
 * Finds a native file-registration routine in the game's memory by byte-pattern search and calls
 * it to register a bundled .ytd file. The pattern and the file path depend on whether the process
 * is named GTA5_Enhanced. The constructor runs RegisterYtd once. RegisterYtd stores the routine as
 * a delegate and, for any other process name, reads TLS get/set delegates and the main thread's
 * TLS context out of ScriptHookVDotNet's ScriptDomain by reflection. RegisterIndividualFile
 * depends on those static fields, so it must not run before RegisterYtd has set them.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GTAO_MansionsInSP.Main.ManageMansion
{
    public class YTDLoader : Script
    {
        /// <summary>
        /// Checked on every call from the current process name; the comparison is exact and
        /// case-sensitive, so any other name takes the legacy branches.
        /// </summary>
        public static bool IsGen9()
        {
            using (System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess())
                return process.ProcessName == "GTA5_Enhanced";
        }
        bool _shouldDraw = false;
        Sprite _sprite = null;
        public YTDLoader()
        {
        // Registration happens once, when the script is constructed, not on ticks.
        RegisterYtd();
            Tick += OnTick;
        }


        void OnTick(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Mirrors the native routine's signature; the routine writes its result index through the
        /// first pointer, and strings are marshalled as ANSI.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        unsafe delegate uint* RegisterIndividualFileDelegate(
                        uint* _index, [MarshalAs(UnmanagedType.LPStr)] string file, bool quitOnBadVersion,
                      [MarshalAs(UnmanagedType.LPStr)] string relativePath,
                      bool quitIfMissing, bool overlayIfExists);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr _getTlsContextDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void _setTlsContextDelegate(IntPtr ptr);

        /// <summary>
        /// These three are set only in RegisterYtd's non-enhanced branch and stay null or zero
        /// otherwise.
        /// </summary>
        static _getTlsContextDelegate _getTlsContext;
        static _setTlsContextDelegate _setTlsContext;
        static IntPtr _tlsContextOfMainThread;

        static RegisterIndividualFileDelegate s_RegisterIndividualFile;

        public static unsafe uint RegisterIndividualFile(string file, bool quitOnBadVersion = true, string relativePath = null, bool quitIfMissing = false, bool overlayIfExists = false)
        {
            IntPtr currentTls = IntPtr.Zero;
            // The caller's TLS context is saved before being swapped for the main thread's, so the
            // restore below can put it back after the native call.
            if (!IsGen9())
            {
                currentTls = _getTlsContext();
                _setTlsContext(_tlsContextOfMainThread);
            }

            // uint.MaxValue is returned if the routine writes nothing to idx; the routine's own
            // return pointer is ignored.
            uint idx = uint.MaxValue;
             s_RegisterIndividualFile(&idx, file, quitOnBadVersion, relativePath, quitIfMissing, overlayIfExists);

            if (!IsGen9())
            {
                _setTlsContext(currentTls);
            }
            return idx;
        }
        private static Type GetType(string typeName)
        {
            // Without an assembly-qualified name this only searches the calling assembly and
            // mscorlib, so every loaded assembly is scanned next; the first match wins, and null
            // means none was found.
            var type = Type.GetType(typeName);
            if (type != null) return type;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }
        public static unsafe void RegisterYtd()
        {
            var patternAddress = IsGen9() ? Game.FindPattern("E8 ?? ?? ?? ?? 8B 44 24 ?? 89 46 ?? 89 05")
                : Game.FindPattern("E8 ?? ?? ?? ?? 8B 08 89 4F ?? 89 0D") ;

            if (patternAddress != IntPtr.Zero)
            {
                // Target equals match address plus the signed 32-bit value stored one byte after
                // it, plus 5; a match at 0x1000 holding 0x200 gives 0x1205.
                var routineAddress = IntPtr.Add(patternAddress, *(int*)IntPtr.Add(patternAddress, 1));
                routineAddress = IntPtr.Add(routineAddress, 5);
                s_RegisterIndividualFile = Marshal.GetDelegateForFunctionPointer<RegisterIndividualFileDelegate>(routineAddress);
            }
            else
            {
                // With no match, no delegate is set and no file is registered.
                GTA.UI.Notification.Show("SelectiveFire: YTD Import Mem Address is Unkown.", false);
                return;
            }

            if (!IsGen9())
            {

                var type = GetType("SHVDN.ScriptDomain");
                var _currentDomain = type.GetProperty("CurrentDomain", BindingFlags.Static | BindingFlags.Public);
                var _field_getTlsContext = type.GetField("_getTlsContext", BindingFlags.NonPublic | BindingFlags.Instance);
                var _field_setTlsContext = type.GetField("_setTlsContext", BindingFlags.NonPublic | BindingFlags.Instance);
                var _field_tlsContextOfMainThread = type.GetField("_tlsContextOfMainThread", BindingFlags.NonPublic | BindingFlags.Instance);

                // CurrentDomain is static, hence GetValue(null); the private instance fields are
                // then read from that domain object.
                var current = _currentDomain.GetValue(null);

                _getTlsContext = Marshal.GetDelegateForFunctionPointer<_getTlsContextDelegate>((IntPtr)_field_getTlsContext.GetValue(current));
                _setTlsContext = Marshal.GetDelegateForFunctionPointer<_setTlsContextDelegate>((IntPtr)_field_setTlsContext.GetValue(current));
                _tlsContextOfMainThread = (IntPtr)_field_tlsContextOfMainThread.GetValue(current);
            }


            if (IsGen9())
            {
                // The enhanced build gets an absolute path built from the base directory, while
                // the other build gets a relative path.
                RegisterIndividualFile($"{AppDomain.CurrentDomain.BaseDirectory}/SelectiveFire/YTD/Enhanced/SelectiveFire.ytd", true, "SelectiveFire.ytd");
            }
            else
            {
                RegisterIndividualFile("scripts/SelectiveFire/YTD/Legacy/SelectiveFire.ytd", true, "SelectiveFire.ytd");
            }


        }
    }


}
