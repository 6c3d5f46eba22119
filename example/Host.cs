/*
 * Runs the program from typed command lines. Start must come first: it clears the world and the
 * native sensor state, sets the data folder, screen and mouse, registers the scene builders and
 * loads scene 0. Each later line goes through Execute, which reports whether the program still
 * runs, and Find locates a control by the end of its hierarchy path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part, as Unity's player does it: loads scene 0, runs the frames and hands the
/// typed commands to the screen, the mouse and the stand-in sensor.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds per simulated frame, 20 frames a second; it is the step length given to
    /// UnityHost.Run for "wait" and to UnityHost.Step after each click.
    /// </summary>
    public const float FrameTime = 0.05f;

    [DllImport("libLANTELIN")] static extern void host_sensorOn(string type, uint vendor, uint device, uint version, string id, int battery);
    [DllImport("libLANTELIN")] static extern void host_tilt(float x, float y);
    [DllImport("libLANTELIN")] static extern void host_send(string status, string message);
    [DllImport("libLANTELIN")] static extern void host_reset();

    /// <summary>Clears the world and the sensors, then starts the program with its data in the given folder.</summary>
    public static void Start(string dataPath)
    {
        UnityHost.Reset();
        host_reset();
        Application.persistentDataPath = dataPath;
        Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
        Input.mousePosition = Vector3.zero;
        Scenes.Register();
        UnityHost.LoadScene(0);
    }

    /// <summary>Runs one command line; false once the program has quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // The command is the first word. rest keeps the remainder verbatim for arguments that may
        // hold spaces, while words drops empty entries for the numeric arguments.
        var args = line.Trim().Split(' ', 2);
        var rest = args.Length > 1 ? args[1] : "";
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture, so "0.5" parses the same under any system locale.
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (args[0])
        {
            case "wait":
                UnityHost.Run(F(0), FrameTime);
                break;
            case "click":
                // Only buttons and toggles qualify, so a control of another kind with the same
                // name is passed over; if none is found, Find throws.
                var control = Find<Selectable>(rest, s => s is Button || s is Toggle);
                if (control is Button button)
                    button.Click();
                else
                    ((Toggle)control).Click();
                UnityHost.Step(FrameTime);
                break;
            case "select":
                Find<Dropdown>(words[0]).value = int.Parse(words[1]);
                break;
            case "type":
                var field = rest.Split(' ', 2);
                // Split again in two so the typed text keeps its spaces; "type inputName" with no
                // text clears the field.
                Find<InputField>(field[0]).text = field.Length > 1 ? field[1] : "";
                break;
            case "slide":
                Find<Slider>(words[0]).value = F(1);
                break;
            case "mouse":
                Input.mousePosition = new Vector3(F(0), F(1), 0);
                break;
            case "screen":
                Screen.width = int.Parse(words[0]);
                Screen.height = int.Parse(words[1]);
                break;
            case "sensor":
                host_sensorOn(words[0], uint.Parse(words[1]), uint.Parse(words[2]), uint.Parse(words[3]), words[4], int.Parse(words[5]));
                break;
            case "tilt":
                host_tilt(F(0), F(1));
                break;
            case "sdk":
                // The message is everything after the status word, spaces included; a lone status
                // word sends an empty message.
                host_send(words[0], words.Length > 1 ? rest.Substring(words[0].Length + 1) : "");
                break;
            case "pause":
            case "resume":
                UnityHost.Pause(args[0] == "pause");
                break;
            case "show":
                foreach (var (path, text) in UnityHost.ScreenText())
                    output.WriteLine(text == null ? path : path + ": " + text);
                break;
            case "quit":
                Application.Quit();
                break;
            case "":
                break;
            default:
                output.WriteLine("unknown command: " + args[0]);
                break;
        }
        return !UnityHost.quit;
    }

    /// <summary>The active control of a type whose path ends in the given name.</summary>
    public static T Find<T>(string name, Func<T, bool> match = null) where T : Component
    {
        // The name is compared with the end of the full path, so a parent can be included to tell
        // equal names apart, e.g. "InitStartScreen/btnStart" against "InitScreen/btnStart". With a
        // bare name, the object that UnityHost.Find returns first wins.
        var go = UnityHost.Find(o =>
        {
            var c = o.GetComponent<T>();
            return c != null && (match == null || match(c)) && Path(o.transform).EndsWith("/" + name);
        });
        if (go == null)
            throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Walks up to the root and gives a leading slash: btnStart on the init screen yields
    /// "/Init/Canvas/Screens/InitScreen/btnStart".
    /// </summary>
    static string Path(Transform t) => t == null ? "" : Path(t.parent) + "/" + t.name;
}
