// The host plays the engine's part and is no part of the game: it starts the game with the scene
// "MainMenu", runs the frame loop and reads the player's typed commands from standard input.
//   dotnet run --project host -- [--data DIR] [--seed N]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    const int framesPerSecond = 30;

    static int Main(string[] args)
    {
        string data = "save";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data")
                data = args[i + 1];
            else if (args[i] == "--seed")
                UnityEngine.Random.InitState(int.Parse(args[i + 1]));
        }
        Directory.CreateDirectory(data);
        Application.persistentDataPath = System.IO.Path.GetFullPath(data);

        Scenes.Register();
        Application.LoadLevelAsync("MainMenu");
        Run(2);

        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (words[0] == "quit")
                break;
            try
            {
                Command(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
        return 0;
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Command(string[] words)
    {
        var center = new Vector3(Screen.width / 2, Screen.height / 2);
        switch (words[0])
        {
            case "look":
                Look();
                break;
            case "press":
                Press(words[1]);
                break;
            case "click":
                var point = new Vector3(Number(words[1]), Number(words[2]));
                Input.QueueFrame(point, mouseDown: true);
                Input.QueueFrame(point, mouseUp: true);
                break;
            case "drag":
                var move = new Vector3(Number(words[1]), Number(words[2]));
                Input.QueueFrame(center, mouseDown: true);
                for (int i = 1; i <= 4; i++)
                    Input.QueueFrame(center + move * (i / 4f));
                Input.QueueFrame(center + move, mouseUp: true);
                break;
            case "scroll":
                for (int i = 0; i < Math.Abs(Number(words[1])); i++)
                    Input.QueueFrame(Input.mousePosition, scroll: Math.Sign(Number(words[1])) * 0.1f);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(words[1], out key))
                {
                    Console.WriteLine("no key " + words[1]);
                    return;
                }
                Input.QueueFrame(Input.mousePosition, keyDown: key);
                Input.QueueFrame(Input.mousePosition, keyUp: key);
                break;
            case "wait":
                Run((int)Math.Round(Number(words[1]) * framesPerSecond));
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        Run(Input.queuedFrames);
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames && !Application.quitRequested; i++)
            Application.Step();
    }

    static BaseUI[] ShownScreens()
    {
        var canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
        return canvas == null ? new BaseUI[0] : canvas.GetComponentsInChildren<BaseUI>();
    }

    static void Press(string name)
    {
        var button = ShownScreens().SelectMany(s => s.GetComponentsInChildren<Button>()).FirstOrDefault(b => b.name == name);
        if (button == null)
            Console.WriteLine("no button " + name);
        else if (button.interactable)
        {
            try
            {
                button.onClick.Invoke();
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Console.WriteLine("Exception: " + e.InnerException);
            }
        }
    }

    static string Format(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string Path(Transform transform)
    {
        return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
    }

    static bool Scaled(Transform transform)
    {
        return transform == null || (transform.localScale != Vector3.zero && Scaled(transform.parent));
    }

    /// <summary>
    /// Where the camera shows position, when it lies on the screen in front of it.
    /// </summary>
    static bool OnScreen(Camera camera, Vector3 position, out string point, out Vector3 screen)
    {
        screen = camera.WorldToScreenPoint(position);
        point = Math.Round(screen.x) + " " + Math.Round(screen.y);
        return screen.z > 0 && screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
    }

    static void Look()
    {
        foreach (var state in Scenes.states)
            if (state != null && state.activeSelf)
                Console.WriteLine("view " + state.name);

        foreach (var screen in ShownScreens())
        {
            Console.WriteLine("screen " + screen.GetType().Name);
            foreach (var button in screen.GetComponentsInChildren<Button>())
                Console.WriteLine("  button " + button.name + (button.interactable ? " on" : " off"));
            foreach (var text in screen.GetComponentsInChildren<Text>())
                Console.WriteLine("  text " + text.name + " \"" + text.text.Replace("\n", "\\n") + "\"");
            foreach (var image in screen.GetComponentsInChildren<Image>().Where(i => i.enabled))
                Console.WriteLine("  image " + image.name + " " + Format(image.fillAmount));
        }

        var camera = Camera.main;
        if (camera == null)
            return;
        string point;
        Vector3 screenPoint;
        foreach (var collider in UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
        {
            // Seen when a click on its point reaches it first.
            RaycastHit hit;
            if (OnScreen(camera, collider.transform.position, out point, out screenPoint)
                && Physics.Raycast(camera.ScreenPointToRay(screenPoint), out hit, 1000) && hit.collider == collider)
                Console.WriteLine("object " + point + " " + Path(collider.transform));
        }
        foreach (var sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && Scaled(s.transform)))
            if (OnScreen(camera, sprite.transform.position, out point, out screenPoint))
                Console.WriteLine("sprite " + point + " " + Format(sprite.color.r) + " " + Format(sprite.color.g) + " " + Format(sprite.color.b) + " " + Path(sprite.transform));
        foreach (var label in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (OnScreen(camera, label.transform.position, out point, out screenPoint))
                Console.WriteLine("label " + point + " \"" + label.text + "\"");
    }
}
