// Stand-in for ScriptHookVDotNet's script domain: it holds the game's TLS functions that scripts read by reflection.
using System;
using System.Runtime.InteropServices;

namespace SHVDN
{
    public class ScriptDomain : MarshalByRefObject
    {
        [DllImport("game")]
        static extern void init_main_thread(out IntPtr get, out IntPtr set, out IntPtr main);

        IntPtr _getTlsContext, _setTlsContext, _tlsContextOfMainThread;

        public static ScriptDomain CurrentDomain { get; private set; }

        public ScriptDomain()
        {
            init_main_thread(out _getTlsContext, out _setTlsContext, out _tlsContextOfMainThread);
            CurrentDomain = this;
        }
    }
}
