using Xunit;

public class ExampleTests : LoggedTest
{
    [Fact]
    public void EveryScenePlaysTwoSecondsWithoutAnException()
    {
        foreach (string scene in new[] { "scene_loading", "scene_home", "scene_inventory_mothertrees", "scene_inventory_plants", "scene_gameplay" })
        {
            Play.Start(scene);
            Play.Run("wait 2");
        }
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
