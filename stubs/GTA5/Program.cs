// Stand-in for the game's process: runs scripts/ in a script domain as ScriptHookVDotNet does, then prints each file that the game registered.
using System;
using System.IO;
using GTA;
using SHVDN;

static class Program
{
    static void Main()
    {
        var domain = AppDomain.CreateDomain("ScriptDomain", null, new AppDomainSetup { ApplicationBase = Path.GetFullPath("scripts") });
        ((ScriptDomain)domain.CreateInstanceFromAndUnwrap(typeof(ScriptDomain).Assembly.Location, typeof(ScriptDomain).FullName)).Start();
        string file;
        for (uint i = 0; (file = Game.RegisteredFile(i)) != null; i++)
            Console.WriteLine($"{i}: {file}");
    }
}
