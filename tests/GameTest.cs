using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's host with a data folder of its own and drives it with the typed commands.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// Each test instance gets its own empty data folder under the temp path, so files written by
    /// one test never show up in another.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "jalterio-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Directory.CreateDirectory(dataPath);
        // The host's console output goes into the log, so the test output stays free of it.
        Console.SetOut(log);
        // a screen left open by the previous test is never hidden, so its SDK handlers go with a new process only
        LibLANTELIN.SetValueEventHandler = null;
        LibLANTELIN.SensorStateEventHandler = null;
        LibLANTELIN.GotoEventHandler = null;
        LibLANTELIN.SensorFoundEventHandler = null;
        Host.Start(dataPath);
    }

    /// <summary>
    /// The engine is one shared static instance, which is why test parallelization is off for the
    /// whole assembly.
    /// </summary>
    protected static GameEngine engine => GameEngine.Instance;

    protected static void Run(params string[] lines)
    {
        // Command output is discarded; tests check the screen and the engine state instead.
        foreach (var line in lines)
            Host.Execute(line, TextWriter.Null);
    }

    /// <summary>The text of the active object whose path ends in the name; null where none is active.</summary>
    protected static string Text(string name) => UnityHost.ScreenText().FirstOrDefault(s => s.path.EndsWith(name)).text;
    /// <summary>
    /// Matches by path suffix against active objects only, so a hidden object counts as not
    /// visible.
    /// </summary>
    protected static bool Visible(string name) => UnityHost.ScreenText().Any(s => s.path.EndsWith(name));

    protected static T Get<T>(string name) where T : Component => Host.Find<T>(name);

    protected void WriteData(string file, string xml) => File.WriteAllText(Path.Combine(dataPath, file), xml);

    /// <summary>Starts the example in a process of its own, with the given players.xml, and returns what it printed.</summary>
    protected string RunExample(string playersXml, string input)
    {
        // The example runs with dataPath as its working directory and reads players.xml from this
        // subfolder of it.
        Directory.CreateDirectory(Path.Combine(dataPath, "jalterio-data"));
        File.WriteAllText(Path.Combine(dataPath, "jalterio-data", "players.xml"), playersXml);
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            WorkingDirectory = dataPath,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using var process = Process.Start(start);
        process.StandardInput.Write(input);
        // Closing stdin marks the end of the input, so the example can finish and ReadToEnd
        // returns.
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd();
    }

    /// <summary>
    /// The short wait lets the scan list the sensor before start is clicked.
    /// </summary>
    protected static void Connect(uint vendor = 0, uint device = 1) =>
        Run($"sensor btle {vendor} {device} 1 AA:BB:CC:DD:EE:01 80", "wait 0.2", "click InitScreen/btnStart");

    protected static void ToIdle(uint vendor = 0, uint device = 1)
    {
        Connect(vendor, device);
        // Start moves to LoadGame, which reaches IdlePlay within 0.2 s, so 0.5 s ends in IdlePlay.
        Run("click InitStartScreen/btnStart", "wait 0.5");
    }

    protected static void ToGameInit()
    {
        ToIdle();
        // Motion has to last longer than 1 s to start GameInit (see the Job3 test), so 1.5 s is
        // enough.
        Run("tilt 0.5 0.5", "wait 1.5", "tilt 0 0", "wait 1");
    }

    /// <summary>Tilts down until the ring confirms, then back to the centre.</summary>
    protected static void Confirm() => Run("tilt 0 -0.8", "wait 2", "tilt 0 0", "wait 1");

    protected static void ToGamePlay()
    {
        ToGameInit();
        Confirm();
        Confirm();
        Run("wait 6.5");
    }

    [DllImport("libc")] protected static extern int setenv(string name, string value, int overwrite);
}
