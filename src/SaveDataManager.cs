/*
 * Keeps the garden map as a JSON file under persistentDataPath and stores the token in
 * PlayerPrefs. GetMap returns the saved map when it parses and has a plant list. Otherwise it
 * builds a default map, saves it at once and returns it. The game mode is held only in memory.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class MapInfoData
{
    public int MotherID;
    public List<int> listPlants;
}

public class SaveDataManager : Singleton<SaveDataManager>
{
    GMode mGameMode;
    public GMode GameMode {
        set
        {
            mGameMode = value;
        }
        get
        {
            return mGameMode;
        }
    }


    public float Token
    {
        get
        {
            // Returns 0 when no token has been stored.
            return PlayerPrefs.GetFloat(kToken, 0);
        }
        set
        {
            PlayerPrefs.SetFloat(kToken, value);
        }
    }

    const string kMapInfo = "/mapInfo2.save";
    const string kToken = "@#Toeken";
    public MapInfoData GetMap()
    {
        if (File.Exists(Application.persistentDataPath + kMapInfo))
        {
            try
            {
                string json = File.ReadAllText(Application.persistentDataPath + kMapInfo);
                var mapData = JsonUtility.FromJson<MapInfoData>(json);
                // A file that parses but lacks listPlants counts as invalid and is replaced by the
                // default map.
                if (mapData != null && mapData.listPlants != null)
                {
                    return mapData;
                }
            }
            catch (ArgumentException)
            {
                Debug.Log("GetMap!!! Invalid save data");
            }
        }

        MapInfoData gameMapData = new MapInfoData();
        gameMapData.MotherID = 0;
        // The default map has eight filled slots and no empty ones, so the layout needs at least
        // eight slots.
        gameMapData.listPlants = new List<int> { 1, 0, 3, 2, 4, 5,6,7 };
        SaveMap(gameMapData);

        return gameMapData;
    }


    public void SaveMap(MapInfoData mapInfoData)
    {
        // Overwrites the whole file with the current map.
        File.WriteAllText(Application.persistentDataPath + kMapInfo, JsonUtility.ToJson(mapInfoData));
        Debug.Log("SaveMap");
    }

}
