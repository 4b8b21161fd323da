using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Loads a scene as the player does, in a data folder of its own, and gives it the player's commands.
public static class Play
{
    public static void Scene(int number)
    {
        // Each load gets a fresh random folder, so files saved by one test never reach another.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Scenes.Register();
        SceneManager.LoadScene(number);
        // Running until idle lets Start and any awaited delays finish before a test asserts.
        Engine.RunUntilIdle();
    }

    public static void Input(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Every command must be accepted, and the command itself is the failure message.
            Assert.True(Program.Run(line), line);
            Engine.RunUntilIdle();
        }
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    // The scene's component of the script class of that name, as the tours' RFC and HB classes differ only in name.
    public static dynamic Find(string className)
    {
        // The type is looked up by name in the assembly that holds PuzzleManager.
        return Object.FindObjectOfType(typeof(PuzzleManager).Assembly.GetType(className));
    }

    public static Color Tile(int x, int y)
    {
        return GameObject.Find($"{x},{y}").GetComponent<Renderer>().material.color;
    }
}
