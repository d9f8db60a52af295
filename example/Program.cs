using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string[] size = (Environment.GetEnvironmentVariable("SCREEN") ?? "1920x1080").Split('x');
        Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), false);
        string saveDir = Environment.GetEnvironmentVariable("SAVE_DIR") ?? Path.Combine(Path.GetTempPath(), "lanegarden");
        Directory.CreateDirectory(saveDir);
        Application.persistentDataPath = saveDir;
        Scenes.ServerUri = Environment.GetEnvironmentVariable("GAME_SERVER");

        Scenes.Setup();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "scene_loading");
        Host.RunFrame(Commands.Step);
        string line;
        while ((line = Console.ReadLine()) != null && Commands.Run(line, Console.Out))
        {
        }
    }
}
