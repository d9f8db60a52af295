using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void EveryScenePlaysTwoSecondsWithoutAnException()
    {
        var errors = new List<string>();
        Application.LogCallback log = (condition, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                errors.Add(condition);
            }
        };
        Application.logMessageReceived += log;
        try
        {
            foreach (string scene in new[] { "scene_loading", "scene_home", "scene_inventory_mothertrees", "scene_inventory_plants", "scene_gameplay" })
            {
                Play.Start(scene);
                Play.Run("wait 2");
            }
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void ScreenShowsTheHomeGardenFromTheDefaultSave()
    {
        Play.Start("scene_loading");
        string screen = Play.Run("wait 2", "screen");
        Assert.Contains("scene: scene_home", screen);
        for (int slot = 0; slot < 8; slot++)
        {
            Assert.Contains("plant slot " + slot + " ", screen);
        }
        Assert.Contains("mothertree 0", screen);
    }
}
