/*
 * Drives the home and inventory scenes through Play command scripts and checks the "screen" text
 * dump, the MapManager's live plant list, the save file and the item marks. Home swaps plants by
 * drag and saves at once, and a long press opens a plant's info. The inventories edit the garden
 * in memory; Save writes it and Back leaves the save as it was. Recurring world points are (-6, 4)
 * for slot 0, (5.64, 4) for slot 3 and (1.76, 0.3) for slot 6.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HomeTests : LoggedTest
{
    /// <summary>
    /// The MapManager's list in the current scene, including inventory edits not yet saved.
    /// </summary>
    static List<int> Garden()
    {
        return Play.Find<MapManager>().GetMapInfoData.listPlants;
    }

    /// <summary>
    /// Parses the save file from Play.SaveDir, so it shows only what was written to disk.
    /// </summary>
    static MapInfoData Saved()
    {
        return JsonUtility.FromJson<MapInfoData>(File.ReadAllText(Path.Combine(Play.SaveDir, "mapInfo2.save")));
    }

    /// <summary>
    /// Sorted, comma-joined IDs of every ItemBase whose child named mark is active, each ID taken
    /// from the item's name via Commands.PrefabID; with the default garden the Image marks give
    /// "0,1,2,3,4,5,6,7".
    /// </summary>
    static string Marked(string mark)
    {
        return string.Join(",", Object.FindObjectsOfType<ItemBase>()
            .Where(item => item.transform.Find(mark).gameObject.activeSelf)
            .Select(item => int.Parse(Commands.PrefabID(item.name)))
            .OrderBy(id => id));
    }

    /// <summary>
    /// Presses on the item from below, moves straight up one unit and only then to the target
    /// before releasing; a later test shows such a press and move starting a drag copy. Returns the
    /// screen dump.
    /// </summary>
    static string Drag(string item, string to)
    {
        return Play.Run("move 0 -4", "pointer " + item + " down", "move 0 -3", "move " + to, "up", "screen");
    }

    [Fact]
    public void StartUpLoadsTheConfigsOnceWhicheverSceneComesFirst()
    {
        // Clearing IsInit makes the next start load the configs again, so the single warning below
        // counts one load.
        AvConfigManager.IsInit = false;
        Play.Start("scene_loading");
        string screen = Play.Run("wait 0.5", "button MenuScreen.OnbtnPlantsClicked", "button InventoryPlantsScreen.OnbtnBackClicked",
            "button MenuScreen.OnbtnMotherTreesClicked", "button InventoryMotherTreesScreen.OnbtnBackClicked", "wait 0.5", "screen");
        Assert.Contains("scene: scene_home", screen);
        Assert.Single(log, line => line == "Warning: log data config");
        Assert.Equal(12, AvConfigManager.configPlants.count);

        // With the tables unloaded and IsInit cleared, home starts without the loading scene; the
        // long press on slot 0 shows plant 1, which the default garden holds there, so home must
        // load the configs itself.
        Singleton<AvConfigManager>.Instance.UnLoad();
        AvConfigManager.IsInit = false;
        Play.Start("scene_home");
        Assert.Contains("txtName: " + AvConfigManager.configPlants.GetItem(1).Name, Play.Run("down -6 4", "wait 1", "up", "screen"));
    }

    [Fact]
    public void HomeShowsTheSavedGardenSwapsByDragOpensInfoAndMenuButtonsLeave()
    {
        Play.Start("scene_loading");
        // The map is saved while the loading scene is up, so the home scene reached after the wait
        // shows this garden instead of the default.
        Singleton<SaveDataManager>.Instance.SaveMap(new MapInfoData { MotherID = 2, listPlants = new List<int> { 8, 9, 10, 11, 4, 5, 6, 7 } });
        string screen = Play.Run("wait 0.5", "screen");
        Assert.Contains("scene: scene_home", screen);
        Assert.Contains("plant slot 0 id 8 hp", screen);
        Assert.Contains("plant slot 3 id 11 hp", screen);
        Assert.Contains("mothertree 2", screen);
        Assert.DoesNotContain("txtName", screen);

        // Pressing slot 0 (id 8) and releasing at (1.7, 0.5) beside slot 6 (id 6) swaps them,
        // giving {6,9,10,11,4,5,8,7}, which is saved at once.
        screen = Play.Run("down -6 4", "move -5 3", "move 1.7 0.5", "up", "wait 0.5", "screen");
        Assert.Contains("plant slot 0 id 6 hp", screen);
        Assert.Contains("plant slot 6 id 8 hp", screen);
        Assert.Equal(new List<int> { 6, 9, 10, 11, 4, 5, 8, 7 }, Garden());
        Assert.Equal(Garden(), Saved().listPlants);

        // A one-second press on slot 6, now id 8, opens that plant's info without a swap.
        screen = Play.Run("down 1.76 0.3", "wait 1", "up", "screen");
        var plant = AvConfigManager.configPlants.GetItem(8);
        Assert.Contains("txtName: " + plant.Name, screen);
        Assert.Contains("txtSkill: " + AvConfigManager.configPlant_Skill_Define.GetItem(plant.Skill_ID).Description_Eng, screen);
        Assert.Equal(new List<int> { 6, 9, 10, 11, 4, 5, 8, 7 }, Garden());

        Assert.Contains("scene: scene_inventory_mothertrees", Play.Run("button MenuScreen.OnbtnMotherTreesClicked", "screen"));
        Assert.Contains("scene: scene_inventory_plants", Play.Run("button InventoryMotherTreesScreen.OnbtnBackClicked",
            "button MenuScreen.OnbtnPlantsClicked", "screen"));
        Assert.Equal(new List<int> { 6, 9, 10, 11, 4, 5, 8, 7 }, Garden());
        screen = Play.Run("button InventoryPlantsScreen.OnbtnBackClicked", "button MenuScreen.OnbtnPlayClicked 1", "wait 0.5", "screen");
        Assert.Contains("scene: scene_gameplay", screen);
        Assert.Contains("txtOpponentView: Opponent\\nView", screen);
        Assert.Equal(GMode.Arena_MyView, Singleton<SaveDataManager>.Instance.GameMode);
    }

    [Fact]
    public void AnEmptySlotTakesASwappedPlantAtHomeAndADroppedPlantInTheInventory()
    {
        Play.Start("scene_loading");
        Singleton<SaveDataManager>.Instance.SaveMap(new MapInfoData { MotherID = 0, listPlants = new List<int> { 1, 0, 3, -1, 4, 5, 6, 7 } });
        // Slot 3 is empty (-1); dragging slot 0's plant onto it moves the plant and leaves slot 0
        // empty, so no slot 0 line is drawn.
        string screen = Play.Run("wait 0.5", "down -6 4", "move -5 4", "move 5.64 4", "up", "wait 0.5", "screen");
        Assert.Equal(new List<int> { -1, 0, 3, 1, 4, 5, 6, 7 }, Saved().listPlants);
        Assert.Contains("plant slot 3 id 1 hp", screen);
        Assert.DoesNotContain("plant slot 0 ", screen);

        Play.Run("button MenuScreen.OnbtnPlantsClicked", "wait 0.5");
        // Dropping PlantItem9 on the empty slot 0 fills it; the Image marks follow, and with the
        // drag copy gone 12 SkeletonGraphics remain.
        screen = Drag("PlantItem9", "-6 4");
        Assert.Equal(new List<int> { 9, 0, 3, 1, 4, 5, 6, 7 }, Garden());
        Assert.Contains("plant slot 0 id 9 hp", screen);
        Assert.Equal("0,1,3,4,5,6,7,9", Marked("Image"));
        Assert.Equal(12, Object.FindObjectsOfType<SkeletonGraphic>().Length);
        Assert.True(Play.Find<ScrollRect>().horizontal);
    }

    [Fact]
    public void MotherTreeInventoryMarksPreviewsAndSavesTheTappedTree()
    {
        Play.Start("scene_inventory_mothertrees");
        Assert.Equal(3, Object.FindObjectsOfType<MotherTreeItem>().Length);
        Assert.Equal("0", Marked("Equip"));

        // Tapping tree 2 moves the Equip mark and the preview but writes nothing; MotherID stays 0
        // on disk until the save button is pressed.
        string screen = Play.Run("pointer MotherTreeItem2 click", "screen");
        Assert.Equal("2", Marked("Equip"));
        Assert.Contains("txtName: " + AvConfigManager.configMotherTrees.GetItem(2).Name, screen);
        Assert.Contains("mothertree 2 hp", screen);
        Assert.DoesNotContain("mothertree 0 hp", screen);
        Assert.Equal(0, Saved().MotherID);

        screen = Play.Run("button InventoryMotherTreesScreen.OnbtnSaveClicked", "wait 0.5", "screen");
        Assert.Equal(2, Saved().MotherID);
        Assert.Contains("scene: scene_home", screen);
        Assert.Contains("mothertree 2", screen);
    }

    [Fact]
    public void PlantInventoryMarksTheGardenAndADroppedPlantReplacesItsSlot()
    {
        Play.Start("scene_inventory_plants");
        Assert.Equal(AvConfigManager.configPlants.count, Object.FindObjectsOfType<PlantItem>().Length);
        Assert.Equal("0,1,2,3,4,5,6,7", Marked("Image"));

        string screen = Drag("PlantItem9", "1.76 0.3");
        Assert.Contains("plant slot 6 id 9 hp", screen);
        Assert.DoesNotContain("id 6 hp", screen);
        Assert.Equal("0,1,2,3,4,5,7,9", Marked("Image"));
        Assert.Equal(12, Object.FindObjectsOfType<SkeletonGraphic>().Length);
        Assert.True(Play.Find<ScrollRect>().horizontal);

        screen = Play.Run("button InventoryPlantsScreen.OnbtnSaveClicked", "wait 0.5", "screen");
        Assert.Equal(new List<int> { 1, 0, 3, 2, 4, 5, 9, 7 }, Saved().listPlants);
        Assert.Contains("scene: scene_home", screen);
        Assert.Contains("plant slot 6 id 9 hp", screen);
    }

    [Fact]
    public void AnEquippedPlantIsNotDraggedAndADropOutsideTheSlotsChangesNothing()
    {
        Play.Start("scene_inventory_plants");
        // PlantItem1 is already in the garden, so no drag copy appears and nothing changes.
        Drag("PlantItem1", "1.76 0.3");
        Assert.Equal(new List<int> { 1, 0, 3, 2, 4, 5, 6, 7 }, Garden());
        Assert.Equal(12, Object.FindObjectsOfType<SkeletonGraphic>().Length);

        // While a plant not in the garden is dragged there is one extra SkeletonGraphic and a
        // SpriteRenderer, and horizontal scrolling is off.
        Play.Run("move 0 -4", "pointer PlantItem10 down", "move 0 -3", "move 1.76 0.3");
        Assert.Equal(13, Object.FindObjectsOfType<SkeletonGraphic>().Length);
        Assert.Single(Object.FindObjectsOfType<SpriteRenderer>());
        Assert.False(Play.Find<ScrollRect>().horizontal);
        // Releasing at (0, -2), away from every slot, changes nothing, removes the copy and the
        // SpriteRenderer, and restores scrolling.
        Play.Run("move 0 -2", "up");
        Assert.Equal(new List<int> { 1, 0, 3, 2, 4, 5, 6, 7 }, Garden());
        Assert.Equal("0,1,2,3,4,5,6,7", Marked("Image"));
        Assert.Equal(12, Object.FindObjectsOfType<SkeletonGraphic>().Length);
        Assert.True(Play.Find<ScrollRect>().horizontal);
        Assert.Empty(Object.FindObjectsOfType<SpriteRenderer>());
    }

    [Fact]
    public void BackGoesHomeAndKeepsTheSave()
    {
        Play.Start("scene_inventory_plants");
        Drag("PlantItem9", "-6 4");
        Assert.Equal(9, Garden()[0]);
        // Back from both inventories, after an unsaved plant drop and tree tap, returns home with
        // the saved garden and tree 0.
        string screen = Play.Run("button InventoryPlantsScreen.OnbtnBackClicked", "wait 0.5", "button MenuScreen.OnbtnMotherTreesClicked",
            "pointer MotherTreeItem1 click", "button InventoryMotherTreesScreen.OnbtnBackClicked", "wait 0.5", "screen");
        Assert.Contains("scene: scene_home", screen);
        Assert.Contains("plant slot 0 id 1 hp", screen);
        Assert.Contains("mothertree 0", screen);
        var saved = Saved();
        Assert.Equal(0, saved.MotherID);
        Assert.Equal(new List<int> { 1, 0, 3, 2, 4, 5, 6, 7 }, saved.listPlants);
    }

    [Fact]
    public void ATapTogglesThePlantsSelectionAndShowsItsInfo()
    {
        Play.Start("scene_inventory_plants");
        string screen = Play.Run("pointer PlantItem9 click", "screen");
        Assert.Equal("9", Marked("Selected"));
        Assert.Contains("txtName: " + AvConfigManager.configPlants.GetItem(9).Name, screen);

        Play.Run("pointer PlantItem9 click");
        Assert.Equal("", Marked("Selected"));

        screen = Play.Run("pointer PlantItem9 click", "pointer PlantItem2 click", "screen");
        Assert.Equal("2", Marked("Selected"));
        Assert.Contains("txtName: " + AvConfigManager.configPlants.GetItem(2).Name, screen);
        Assert.Equal(new List<int> { 1, 0, 3, 2, 4, 5, 6, 7 }, Garden());
    }
}
