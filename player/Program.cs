// The console player: does the Unity player's part for the scripts. It makes the scenes (Scenes.cs), starts on scene
// 0 or the number given, reads a command a line from standard input, runs the frames until idle after each and prints
// what the screen would show. Standard error is the player's log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);
        Engine.RunUntilIdle();
        Console.Write(Screen());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (Run(line))
            {
                Engine.RunUntilIdle();
                Console.Write(Screen());
            }
        }
    }

    // w a s d h c: that key for one frame; click Class.Method [argument]; type name value. False when it can't be read.
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', 3);
        if (line.Length == 1 && char.IsLetter(line[0]) && Enum.TryParse(line, true, out KeyCode key))
        {
            Engine.Press(key);
            return true;
        }
        if (words.Length > 1 && words[0] == "click")
        {
            return Click(words[1], words.Length > 2 ? words[2] : null) || Unreadable(line);
        }
        if (words.Length > 1 && words[0] == "type")
        {
            return Type(words[1], words.Length > 2 ? words[2] : "") || Unreadable(line);
        }
        return Unreadable(line);
    }

    private static bool Unreadable(string line)
    {
        Console.Error.WriteLine($"Can't read: {line}");
        return false;
    }

    // Calls a public method as a button, toggle or dropdown of the scene would: static, or of the scene's component.
    private static bool Click(string target, string argument)
    {
        string[] names = target.Split('.');
        Type type = typeof(PuzzleManager).Assembly.GetType(names[0]);
        MethodInfo method = type?.GetMethods().FirstOrDefault(m => names.Length == 2 && m.Name == names[1] && m.GetParameters().Length == (argument == null ? 0 : 1));
        object instance = method == null || method.IsStatic ? null : Object.FindObjectOfType(type);
        if (method == null || (!method.IsStatic && instance == null))
        {
            return false;
        }
        object[] arguments;
        try
        {
            arguments = method.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType)).ToArray();
        }
        catch (Exception)
        {
            return false;
        }
        try
        {
            method.Invoke(instance, arguments);
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
        }
        return true;
    }

    // Sets the InputField's text, or the Slider's or Dropdown's value, of the active object of that name.
    private static bool Type(string name, string value)
    {
        GameObject target = GameObject.Find(name);
        if (target?.GetComponent<InputField>() is InputField field)
        {
            field.text = value;
        }
        else if (target?.GetComponent<Slider>() is Slider slider && float.TryParse(value, out float number))
        {
            slider.value = number;
        }
        else if (target?.GetComponent<Dropdown>() is Dropdown dropdown && int.TryParse(value, out int option))
        {
            dropdown.value = option;
        }
        else
        {
            return false;
        }
        return true;
    }

    // What the screen shows: the UI's texts and values, the board from above, and the camera.
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Component component in Object.FindObjectsOfType<Component>())
        {
            string value = component switch
            {
                Text text => text.text,
                InputField field => field.text,
                Slider slider => $"{slider.value}",
                Dropdown dropdown => $"{dropdown.value}",
                _ => null
            };
            if (value != null)
            {
                screen.AppendLine($"{component.gameObject.name}: {value}");
            }
        }
        GameObject ui = GameObject.Find("UI");
        if (ui != null)
        {
            screen.AppendLine($"UI: {string.Join(", ", ui.transform.Cast<Transform>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.gameObject.name))}");
        }
        GameObject board = GameObject.Find("Board");
        if (board != null)
        {
            Board(screen, board);
        }
        Camera camera = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
        if (camera != null)
        {
            Vector3 at = camera.transform.position;
            string background = camera.clearFlags == CameraClearFlags.SolidColor ? $" {Rgb(camera.backgroundColor)}" : "";
            screen.AppendLine($"camera: {camera.gameObject.name} at ({at.x:0.##}, {at.y:0.##}, {at.z:0.##}), {camera.clearFlags}{background}, skybox: {RenderSettings.skybox?.name ?? "none"}");
        }
        return screen.AppendLine().ToString();
    }

    // The renderer's stand-in: a row a y, highest first, a letter a tile colour, the die as @.
    private static void Board(StringBuilder screen, GameObject board)
    {
        Dictionary<(int, int), Transform> tiles = new Dictionary<(int, int), Transform>();
        foreach (Transform tile in board.transform)
        {
            tiles[Square(tile.position)] = tile;
        }
        GameObject die = Object.FindObjectOfType<CameraController>()?.dieObject;
        List<Color> colours = new List<Color>();
        for (int y = tiles.Keys.Max(k => k.Item2); y >= tiles.Keys.Min(k => k.Item2); y--)
        {
            for (int x = tiles.Keys.Min(k => k.Item1); x <= tiles.Keys.Max(k => k.Item1); x++)
            {
                if (die != null && die.activeInHierarchy && Square(die.transform.position) == (x, y))
                {
                    screen.Append('@');
                }
                else if (tiles.TryGetValue((x, y), out Transform tile))
                {
                    Color colour = tile.GetComponent<Renderer>().material.color;
                    if (!colours.Contains(colour))
                    {
                        colours.Add(colour);
                    }
                    screen.Append((char)('A' + colours.IndexOf(colour)));
                }
                else
                {
                    screen.Append(' ');
                }
            }
            screen.AppendLine();
        }
        screen.AppendLine(string.Join("  ", colours.Select((c, i) => $"{(char)('A' + i)} {Rgb(c)}")));
        foreach (Transform tile in tiles.Values)
        {
            SpriteRenderer label = tile.gameObject.GetComponentInChildren<SpriteRenderer>();
            if (label != null && label.enabled)
            {
                screen.AppendLine($"sprite {label.sprite?.name} on {tile.gameObject.name}");
            }
        }
    }

    private static (int, int) Square(Vector3 position)
    {
        return ((int)Math.Round(position.x), (int)Math.Round(position.z));
    }

    private static string Rgb(Color c)
    {
        return $"({c.r:0.##}, {c.g:0.##}, {c.b:0.##})";
    }
}
