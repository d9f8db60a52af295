/*
 * Play starts a scene from a clean, seeded state, runs text commands and finds objects; LoggedTest
 * records Unity logs and fails on exceptions. Tests run one at a time since they share this static
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static string SaveDir;

    public static void Start(string scene, int seed = 1)
    {
        // Clearing coroutines and host state keeps work from an earlier test out of this one.
        Timing.KillCoroutines();
        Host.Reset();
        Random.InitState(seed);
        SaveDir = Path.Combine(Path.GetTempPath(), "lanegarden-test-" + Path.GetRandomFileName());
        Directory.CreateDirectory(SaveDir);
        Application.persistentDataPath = SaveDir;
        Scenes.Setup();
        SceneManager.LoadScene(scene);
        Host.RunFrame(Commands.Step);
    }

    /// <summary>
    /// All lines write into one writer, so the result is their output joined in order.
    /// </summary>
    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (string line in lines)
        {
            Commands.Run(line, output);
        }
        return output.ToString();
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}

public abstract class LoggedTest : IDisposable
{
    protected readonly List<string> log = new List<string>();

    protected LoggedTest()
    {
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        // Entries are stored as type then condition, so a LogType.Exception entry begins
        // "Exception" and fails the test here.
        Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
    }

    void OnLog(string condition, string stack, LogType type)
    {
        log.Add(type + ": " + condition);
    }
}
