/*
 * Tests YTDLoader through the game library's list of registered files, whose length Count finds by
 * probing Game.RegisteredFile until it gives null. Each test reads that count first, so
 * registrations made by earlier tests only shift the expected index.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GTA;
using GTAO_MansionsInSP.Main.ManageMansion;
using SHVDN;
using Xunit;

public class YTDLoaderTests
{
    const string Legacy = "scripts/SelectiveFire/YTD/Legacy/SelectiveFire.ytd";

    static YTDLoaderTests()
    {
        // Builds ScriptDomain.CurrentDomain on its own thread and waits for it to finish before
        // the tests run.
        var mainThread = new Thread(() => new ScriptDomain());
        mainThread.Start();
        mainThread.Join();
        // A fresh temp directory makes the relative Legacy path point at the empty file written
        // below.
        Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        Directory.CreateDirectory(Path.GetDirectoryName(Legacy));
        File.WriteAllText(Legacy, "");
    }

    static uint Count()
    {
        uint count = 0;
        while (Game.RegisteredFile(count) != null)
            count++;
        return count;
    }

    [Fact]
    public void LoadingRegistersTheLegacyYtd()
    {
        var count = Count();
        new YTDLoader();
        Assert.Equal(Legacy, Game.RegisteredFile(count));
    }

    [Fact]
    public void RegisterIndividualFileGivesTheNextIndexOrMaxValue()
    {
        YTDLoader.RegisterYtd();
        var count = Count();
        Assert.Equal(count, YTDLoader.RegisterIndividualFile(Legacy));
        // A path with no file behind it gives uint.MaxValue instead of an index.
        Assert.Equal(uint.MaxValue, YTDLoader.RegisterIndividualFile("scripts/missing.ytd"));
    }

    [Fact]
    public unsafe void MissingPatternShowsTheNoticeAndRegistersNothing()
    {
        var site = (byte*)Game.FindPattern("E8 ?? ?? ?? ?? 8B 08 89 4F ?? 89 0D");
        var count = Count();
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Offset 5 is the pattern's 8B byte, so zeroing it makes the scan fail; the finally block
        // puts 0x8B back so later tests still find the pattern.
        site[5] = 0;
        try
        {
            new YTDLoader();
        }
        finally
        {
            site[5] = 0x8B;
            Console.SetOut(console);
        }
        Assert.Contains("SelectiveFire: YTD Import Mem Address is Unkown.", output.ToString());
        Assert.Equal(count, Count());
    }

    [Fact]
    public void TheEnhancedGameRegistersTheEnhancedYtd()
    {
        var game = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../game");
        // Runs the Enhanced game under mono from the game folder and reads everything it prints,
        // one line per registered file.
        var mono = Process.Start(new ProcessStartInfo("mono", "GTA5_Enhanced.exe") { WorkingDirectory = game, RedirectStandardOutput = true, UseShellExecute = false });
        Assert.Contains("scripts/SelectiveFire/YTD/Enhanced/SelectiveFire.ytd", mono.StandardOutput.ReadToEnd());
    }
}
