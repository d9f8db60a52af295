/*
 * Checks the config and save layers directly, without running a scene. ConfigTests loads every
 * table through the AvConfigManager singleton, spot-checks counts and parsed fields, and expects
 * null for unknown IDs and keys. It then unloads and reloads the tables. SaveTests points
 * Application.persistentDataPath at a fresh temporary folder per test, so each test starts with no
 * save file. It checks that a missing, malformed or incomplete save yields the default garden, and
 * that a saved map and token read back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void LoadAllParsesEveryTableAndUnLoadClearsThem()
    {
        Singleton<AvConfigManager>.Instance.LoadAll();
        Assert.True(AvConfigManager.IsInit);
        Assert.Equal(12, AvConfigManager.configPlants.count);
        Assert.Equal(9, AvConfigManager.configUndeads.count);
        Assert.Equal(3, AvConfigManager.configMotherTrees.GetAllItem().Count);
        Assert.Equal(100, AvConfigManager.configLockTile.GetAllItem().Count);
        Assert.NotEmpty(AvConfigManager.configString.GetAllStringItem());
        Assert.NotEmpty(AvConfigManager.configPlant_Aura_Define.GetAllItem());
        Assert.NotEmpty(AvConfigManager.configPlant_Skill_Define.GetAllItem());
        Assert.NotNull(AvConfigManager.configBuffUnit.GetItem(0));

        Assert.Equal(UnDeadType.Air, AvConfigManager.configUndeads.GetItem(4).Type_P);
        var position = AvConfigManager.configUndeadsPosition.GetItem(0);
        Assert.NotEmpty(position.StartPosList);
        // StartPosList holds one entry per comma-separated part of the raw StartPos string.
        Assert.Equal(position.StartPos.Split(',').Length, position.StartPosList.Count);
        Assert.True(position.ContinueMove_P);
        Assert.False(AvConfigManager.configUndeadsPosition.GetItem(5).ContinueMove_P);
        var attack = AvConfigManager.configPlantNormalATK.GetItem(AvConfigManager.configPlants.GetItem(0).Normal_ATK_ID);
        Assert.NotEqual(ATK_Type.Non_ATK, attack.Type);
        Assert.Equal(attack.Direction.ToString(), AvConfigManager.configPlantNormalATK.GetAllItem().Find(x => x.ID == attack.ID).Direction);
        Assert.Contains(AvConfigManager.configPlants.GetItem(0).Unit_P, new[] { PlantType.Fire, PlantType.Wind, PlantType.Ice, PlantType.Electro, PlantType.Normal });

        // Lookups of absent IDs or keys give null rather than throwing.
        Assert.Null(AvConfigManager.configPlants.GetItem(999));
        Assert.Null(AvConfigManager.configUndeads.GetItem(999));
        Assert.Null(AvConfigManager.configString.GetStringItem("no_such_key"));

        Singleton<AvConfigManager>.Instance.UnLoad();
        Assert.Equal(0, AvConfigManager.configPlants.count);
        Assert.Empty(AvConfigManager.configList);
        // Reloading puts the shared static tables back for whichever test runs next.
        Singleton<AvConfigManager>.Instance.LoadAll();
    }
}

public class SaveTests
{
    /// <summary>
    /// Each call makes a new randomly named folder, so no save from another test can be found; this
    /// relies on the stub's setter for persistentDataPath.
    /// </summary>
    static string NewSaveDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "lanegarden-test-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    [Fact]
    public void MissingOrBadSaveGivesTheDefaultGardenAndWritesIt()
    {
        string dir = NewSaveDir();
        var map = Singleton<SaveDataManager>.Instance.GetMap();
        Assert.Equal(new List<int> { 1, 0, 3, 2, 4, 5, 6, 7 }, map.listPlants);
        Assert.Equal(0, map.MotherID);
        Assert.True(File.Exists(Path.Combine(dir, "mapInfo2.save")));

        // Malformed JSON is replaced by the default garden, which is then written back over it.
        File.WriteAllText(Path.Combine(dir, "mapInfo2.save"), "{not json");
        Assert.Equal(8, Singleton<SaveDataManager>.Instance.GetMap().listPlants.Count);
        Assert.Contains("listPlants", File.ReadAllText(Path.Combine(dir, "mapInfo2.save")));

        // Valid JSON that lacks listPlants is expected to be treated as a bad save too, so
        // MotherID comes back 0, not 2.
        File.WriteAllText(Path.Combine(dir, "mapInfo2.save"), "{\"MotherID\":2}");
        Assert.Equal(0, Singleton<SaveDataManager>.Instance.GetMap().MotherID);
    }

    [Fact]
    public void SavedMapAndTokenComeBack()
    {
        NewSaveDir();
        Singleton<SaveDataManager>.Instance.SaveMap(new MapInfoData { MotherID = 2, listPlants = new List<int> { 7, 6, 5, 4, 3, 2, 1, 11 } });
        var map = Singleton<SaveDataManager>.Instance.GetMap();
        Assert.Equal(2, map.MotherID);
        Assert.Equal(11, map.listPlants[7]);

        Singleton<SaveDataManager>.Instance.Token = 1.5f;
        Assert.Equal(1.5f, Singleton<SaveDataManager>.Instance.Token);
        // Reading the token again checks that the value outlives Host.Reset.
        Host.Reset();
        Assert.Equal(1.5f, Singleton<SaveDataManager>.Instance.Token);
    }
}
