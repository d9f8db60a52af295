/*
 * Starts each of the five scenes in turn through Play and runs a two-second wait in each.
 */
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
}
