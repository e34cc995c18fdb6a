using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Static state of the game and of the engine stand-in is shared in one process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the built host as the player does: a child process with its own data folder and a seed,
/// commands on standard input.
/// </summary>
static class Host
{
    static readonly string hostDll = Path.Combine(AppContext.BaseDirectory, "host.dll");

    public static string NewDataFolder()
    {
        return Directory.CreateTempSubdirectory("game").FullName;
    }

    public static string Play(int seed, string commands, string data = null)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + hostDll + "\" --data \"" + (data ?? NewDataFolder()) + "\" --seed " + seed)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using (var process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(300000), "the host did not end");
            Assert.DoesNotContain("Exception", output.Result);
            return output.Result;
        }
    }

    /// <summary>
    /// The lines printed by the last look in output.
    /// </summary>
    public static string[] LastLook(string output)
    {
        var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
        int start = lines.FindLastIndex(l => l.StartsWith("view ") || l.StartsWith("screen "));
        if (start > 0 && lines[start].StartsWith("screen ") && lines[start - 1].StartsWith("view "))
            start--;
        return lines.Skip(start).Where(l => l.Length > 0).ToArray();
    }

    /// <summary>
    /// The screen points ("X Y") of the objects seen whose path contains part.
    /// </summary>
    public static string[] Objects(string[] look, string part)
    {
        return look.Where(l => l.StartsWith("object ") && l.Contains(part)).Select(l => string.Join(" ", l.Split(' ').Skip(1).Take(2))).ToArray();
    }

    public static Vector2 Point(string point)
    {
        var numbers = point.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        return new Vector2(numbers[0], numbers[1]);
    }

    /// <summary>
    /// From the battle's start, fires every ready weapon and looks each second until a result
    /// screen shows.
    /// </summary>
    public static string FireUntilEnd = string.Concat(Enumerable.Repeat("press Fire0;press Fire1;press Fire2;press Fire3;wait 1;look;", 25));

    /// <summary>
    /// From a new game with seed 3: the jump to a star within reach, its system, its first planet
    /// and Scan, which starts a battle; the loader is still showing.
    /// </summary>
    public const string JumpAndBattle = "press StartNewGame;wait 3;click 912 591;wait 0.5;press StartHyperJump;wait 2;press ShowStarSystem;wait 3;click 562 244;wait 2;press Scan";

    /// <summary>
    /// From a new game with seed 2: the first planet of the first star and Scan, which lands.
    /// </summary>
    public const string Land = "press StartNewGame;wait 3;press ShowStarSystem;wait 3;click 658 187;wait 3;press Scan;wait 4";
}

/// <summary>
/// Drives the engine stand-in in this process, for tests that build the game's objects directly.
/// </summary>
static class Engine
{
    public static string dataFolder = Host.NewDataFolder();

    /// <summary>
    /// Loads an empty scene (every object not kept across loads is gone), with the host's scenes and
    /// prefabs at hand.
    /// </summary>
    public static void Reset()
    {
        Application.persistentDataPath = dataFolder;
        Scenes.Register();
        Application.RegisterScene("Empty", () => { });
        Application.LoadLevelAsync("Empty");
        Application.Step();
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 30); i++)
            Application.Step();
    }

    public static T Make<T>(string name = "test") where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    public static object Get(object target, string field, Type type = null)
    {
        for (type = type ?? target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (info != null)
                return info.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
