// Stand-in for ScriptHookVDotNet's script domain: it holds the game's TLS functions that scripts read by reflection, and runs the scripts in its base directory.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using GTA;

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

        public void Start()
        {
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                foreach (var type in Assembly.LoadFrom(file).GetTypes().Where(t => t.IsSubclassOf(typeof(Script))))
                    ((Script)Activator.CreateInstance(type)).RaiseTick();
        }
    }
}
