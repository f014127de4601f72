/*
 * Reads the command line as option-value pairs into a run length and a list of timed key presses
 * and clicks, then starts the player and steps it frame by frame. Before each frame it fires the
 * inputs whose time falls in that frame's window. After such a frame it lists where the figures
 * that became active appeared. Every 30th frame it prints a one-line report of the scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: opens build index 0 as the Unity player would, runs the simulated seconds with the
/// given key presses and clicks, and prints once each simulated second what the screen shows.
/// </summary>
public static class Program
{
    private const string Usage = "usage: dotnet run --project host -- [--seconds N] [--key T:KeyName] [--click T:X,Y]";

    public static int Main(string[] args)
    {
        var seconds = 60f;
        var inputs = new List<(float Time, Action Press)>();
        try
        {
            // Arguments come in pairs, so an odd count makes args[i + 1] throw
            // IndexOutOfRangeException, which ends in the usage message. For example, --key
            // 1.5:Space is a Space press at 1.5 s.
            for (var i = 0; i < args.Length; i += 2)
            {
                var value = args[i + 1].Split(':');
                switch (args[i])
                {
                    case "--seconds":
                        seconds = Parse(args[i + 1]);
                        break;
                    case "--key":
                        // An unknown key name throws ArgumentException and a value without ':'
                        // throws IndexOutOfRangeException, and both print the usage.
                        var key = Enum.Parse<KeyCode>(value[1]);
                        inputs.Add((Parse(value[0]), () => Input.PressKey(key)));
                        break;
                    case "--click":
                        var pixel = value[1].Split(',');
                        var position = new Vector3(Parse(pixel[0]), Parse(pixel[1]));
                        inputs.Add((Parse(value[0]), () => Input.Click(position)));
                        break;
                    default:
                        throw new FormatException();
                }
            }
        }
        catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException ||
                                          exception is ArgumentException)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        Player.Start();
        // The run lasts seconds / FrameTime frames, rounded with ties to even as Math.Round does
        // by default.
        for (var frame = 1; frame <= Math.Round(seconds / Player.FrameTime); frame++)
        {
            // An input at time T falls in the frame that starts at or before T and ends after it.
            var pressed = inputs.Where(x => x.Time >= Time.time && x.Time < Time.time + Player.FrameTime).ToList();
            pressed.ForEach(x => x.Press());
            // The active figures and the clock are taken before the frame, so the message carries
            // the frame's start time and lists only figures that became active during it.
            var active = Active();
            var now = Time.time;
            Player.Frame();
            if (pressed.Count > 0)
            {
                var spawned = Active().Except(active).Select(x => $"({x.transform.position.x:0.00}, {x.transform.position.y:0.00})");
                Console.WriteLine($"[{now:0.00} s] input; new figures at: {string.Join(", ", spawned)}");
            }

            if (frame % 30 == 0) Console.WriteLine(Report(frame / 30));
        }

        return 0;
    }

    private static Entity[] Active() => Object.FindObjectsOfType<Entity>().Where(x => x.IsActive).ToArray();

    /// <summary>
    /// Invariant culture makes a value such as 1.5 parse with a dot on any locale.
    /// </summary>
    private static float Parse(string number) => float.Parse(number, CultureInfo.InvariantCulture);

    private static string Report(int second)
    {
        var entities = Object.FindObjectsOfType<Entity>();
        var texts = Object.FindObjectsOfType<TextMeshProUGUI>();
        var counter = texts.FirstOrDefault(x => x.name == "EntitiesCounter");
        // OrderBy puts false before true, so texts ending in ")" come first, and being stable it
        // keeps the find order within each group.
        var labels = texts.Where(x => x != counter && x.enabled).Select(x => x.text).OrderBy(x => !x.EndsWith(")"));
        var lines = entities.SelectMany(x => x.ConnectedTo.Values).Select(x => x.ConnectionLine)
            .Where(x => x != null).Distinct().Count();
        var frames = entities.Select(x => x.CurrentTribe).Where(x => x != null && x.Lines.Count > 0).Distinct().Count();
        var emblems = Object.FindObjectsOfType<SpriteRenderer>()
            .Where(x => x.enabled && Player.General.EntityManagerSettings.Emblems.Contains(x.sprite))
            .Select(x => x.sprite.name);
        return $"[{second,3} s] figures: {Active().Length} || {counter?.text.Replace("\n", " | ")} || labels: {string.Join(", ", labels)}" +
               $" || lines: {lines}, frames: {frames}, emblems: {string.Join(", ", emblems)}";
    }
}
