// Stand-in for ScriptHookVDotNet's GTA API: the script base class, the pattern scan over the game's code in game.c, and the notification feed.
using System;
using System.Runtime.InteropServices;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }

    public static class Game
    {
        [DllImport("game")]
        static extern unsafe byte* game_code(out int size);

        [DllImport("game")]
        static extern IntPtr registered_file(uint index);

        public static unsafe IntPtr FindPattern(string pattern)
        {
            var bytes = pattern.Split(' ');
            var code = game_code(out int size);
            for (int i = 0; i + bytes.Length <= size; i++)
            {
                int j = 0;
                while (j < bytes.Length && (bytes[j] == "??" || code[i + j] == Convert.ToByte(bytes[j], 16)))
                    j++;
                if (j == bytes.Length)
                    return (IntPtr)(code + i);
            }
            return IntPtr.Zero;
        }

        public static string RegisteredFile(uint index) => Marshal.PtrToStringAnsi(registered_file(index));
    }
}

namespace GTA.UI
{
    public static class Notification
    {
        /// <summary>
        /// Writes the message to the console and ignores blinking, whereas ScriptHookVDotNet shows
        /// it in the game's on-screen notification feed.
        /// </summary>
        public static void Show(string message, bool blinking) => Console.WriteLine(message);
    }

    public class Sprite
    {
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
    }
}

namespace GTA.Native
{
    public static class Function
    {
    }
}
