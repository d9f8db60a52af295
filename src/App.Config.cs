/*
 * Loads the game's tab-separated data tables into static fields and offers typed lookups over
 * them. LoadAll fills each field through LoadDataConfig, which starts an append, reads every given
 * asset path into one table, registers that table under each path in configList, and then ends the
 * append. Each table subclass names one key column in OnDataLoaded, and its getters query that
 * same column. Some getters wrap the row in a _Parse type that turns text columns into enums or
 * flags. UnLoad clears every registered table and empties configList.
 */
using UnityEngine;
using System;
using FileHelpers;
using System.Collections.Generic;
using Object = UnityEngine.Object;


#region Data Config

/// <summary>
/// All tables live in static fields, so they are shared no matter which instance calls LoadAll.
/// </summary>
public class AvConfigManager : Singleton<AvConfigManager>
{

    /// <summary>
    /// Set to true at the end of LoadAll and never reset in this class, not even by UnLoad.
    /// </summary>
    public static bool IsInit = false;
    /// <summary>
    /// Maps each loaded asset path to the table that read it, so a table read from several paths
    /// appears once per path and a repeated path replaces the earlier entry.
    /// </summary>
    public static Dictionary<string, IConfigDataTable> configList = new Dictionary<string, IConfigDataTable>();
    # region Configs

    public static ConfigString configString;
    public static ConfigPlants configPlants;
    public static ConfigPlant_Normal_ATK configPlantNormalATK;
    public static ConfigPlant_Skill_Define configPlant_Skill_Define;
    public static ConfigPlant_Aura_Define configPlant_Aura_Define;
    public static ConfigMotherTrees configMotherTrees;
    public static ConfigUndeads configUndeads;
    public static ConfigUndeadsPosition configUndeadsPosition;
    public static ConfigBuffUnit configBuffUnit;
    public static ConfigLockTile configLockTile;
    #endregion

    #region Config basic


    /// <summary>
    /// Assigns the new table to the caller's field before reading any file. Errors are logged, not
    /// rethrown, so after a failure the field can hold a partly loaded table.
    /// </summary>
    void LoadDataConfig<TConfigTable>(ref TConfigTable configTable, params string[] dataPaths) where TConfigTable : IConfigDataTable, new()
    {
        try
        {
            configTable = new TConfigTable();
            
            // Every path is read between this call and EndLoadAppend, so several files merge into
            // one table in the order given.
            configTable.BeginLoadAppend();
            for (int i = 0; i < dataPaths.Length; i++)
            {
                configTable.LoadFromAssetPath(dataPaths[i]);
                // With two paths the same table is registered twice, and UnLoad then clears it
                // twice.
                configList[dataPaths[i]] = configTable;
            }
            
            configTable.EndLoadAppend();
        }
        catch (Exception e)
        {
            Debug.LogError("Load Config Error:" + configTable.GetName() + ", " + e.ToString());
        }
    }

    /// <summary>
    /// Same steps as the ref overload but returns the table; on any exception it logs the first
    /// path and returns default, which is null for a class table.
    /// </summary>
    TConfigTable LoadDataConfig<TConfigTable>(params string[] dataPaths) where TConfigTable : IConfigDataTable, new()
    {
        try
        {
            var ConfigTable = new TConfigTable();

            ConfigTable.BeginLoadAppend();
            for (int i = 0; i < dataPaths.Length; i++)
            {
                ConfigTable.LoadFromAssetPath(dataPaths[i]);
                configList[dataPaths[i]] = ConfigTable;
            }
            
            ConfigTable.EndLoadAppend();
            return ConfigTable;
        }
        catch (Exception e)
        {
            Debug.LogError("Load Config Error: " + dataPaths[0] + " # " + e.ToString());
        }
        return default(TConfigTable);
    }

    /// <summary>
    /// Each load catches its own exception, so one bad file is logged and the remaining tables
    /// still load.
    /// </summary>
    public void LoadAll()
    {
        Debug.LogWarning("log data config");
        LoadDataConfig(ref configPlants, "Configs/Plants_Config");
        LoadDataConfig(ref configPlantNormalATK, "Configs/Plant_ATK_Define_Config");
        LoadDataConfig(ref configPlant_Skill_Define, "Configs/Plant_Skill_Define_Config");
        LoadDataConfig(ref configPlant_Aura_Define, "Configs/Plant_Aural_Define_Config");
        LoadDataConfig(ref configMotherTrees, "Configs/MotherTrees_Config");
        LoadDataConfig(ref configUndeads, "Configs/Undeads_Config");
        LoadDataConfig(ref configUndeadsPosition, "Configs/UndeadsPosition_Config");
        LoadDataConfig(ref configBuffUnit, "Configs/BuffUnit_Config");
        LoadDataConfig(ref configLockTile, "Configs/LockTile_Config");        
        LoadDataConfig(ref configString, "Configs/zLocalization_Config");
                
        
        // Reached even when some tables failed, so IsInit only means LoadAll ran to its end.
        IsInit = true;
        
    }

    /// <summary>
    /// The static fields keep pointing at the emptied tables until a later LoadAll assigns new
    /// instances.
    /// </summary>
    public void UnLoad()
    {
        foreach (var item in configList)
        {
            item.Value.Clear();
        }

        configList.Clear();
    }

    #endregion
}

#endregion

#region Config DataRecord

#region DataRecord for config ConfigUndeads

/// <summary>
/// FileHelpers reads one tab-separated line per record, skipping the header line, blank lines and
/// lines starting with //. Columns map to the fields below in declaration order, so reordering
/// fields changes which column each one reads.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigUndeadItem
{
    public int ID;
    public string Name;
    public string Skill;
    public string Type; //loại mục tiêu
    public float ATK_Range; //phạm vi tấn công của địch 
    public float Movement; //tốc độ di chuyển
    public int Hp; //lượng máu gốc
    public float CD_ATK; //hồi phục 
    public int ATK; //sát thương/hit
    public int DEF; //lượng giáp
    public string DEF_MOD;
    public int Energy; //kinh nghiệm đánh bại.
    public float WaveUp1_HP;//WaveUp lượng máu level up
    public float WaveUp2_DEF; 
    public float WaveUp3_ATK;
    public float WaveUp4_Move;
    public float WaveUp5_Undead;
}

#endregion
#region DataRecord for config ConfigPlant_Aura_Define

[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigPlant_Aura_DefineItem
{
    public int ID;
    public float Aura;
    public string Description;
    public string Description_Eng;
}

/// <summary>
/// The key column named in OnDataLoaded must match the one GetItem queries, here "ID".
/// </summary>
public class ConfigPlant_Aura_Define : GConfigDataTable<ConfigPlant_Aura_DefineItem>
{
    public ConfigPlant_Aura_Define() : base("ConfigPlant_Aura_Define")
    {
    }

    protected override void OnDataLoaded()
    {
        RebuildIndexField<int>("ID");
    }
    public ConfigPlant_Aura_DefineItem GetItem(int ID)
    {
        return FindRecordByIndex("ID", ID);
    } 
    public List<ConfigPlant_Aura_DefineItem> GetAllItem()
    {
        return records;
    }
    
}
#endregion
#region DataRecord for config ConfigPlant_Normal_ATK

/// <summary>
/// Direction, Type and TransArmor stay as raw text here; ConfigPlant_Normal_ATK.GetItem converts
/// them into ConfigPlant_Normal_ATKItem_Parse.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigPlant_Normal_ATKItem
{
    public int ID;
    public float CoutdownTime;
    public int Dame;
    public string Direction;
    public int Range;
    public string Type;
    public string ATK_Mod;
    public string TransArmor;
    public int UpgradeDame;
    public string Description_Eng;
}
/// <summary>
/// A typed copy of one ATK row, where Direction, Type and TransArmor hold converted values instead
/// of text.
/// </summary>
public class ConfigPlant_Normal_ATKItem_Parse
{
    public int ID;
    public float CoutdownTime;
    public int Dame;
    public string ATK_Mod;
    public ATK_Direction Direction;
    public int Range;
    public ATK_Type Type;
    public bool TransArmor;
    public int UpgradeDame;
    public string Description_Eng;

    /// <summary>
    /// Enum.TryParse is case-sensitive, and when the text matches no member it leaves the field at
    /// the enum's zero value instead of throwing. TransArmor is true only for "yes" in any letter
    /// case: "YES" gives true, "y" gives false.
    /// </summary>
    public void Parse(string dir, string type,string trans)
    {
        Enum.TryParse(dir, out Direction);
        Enum.TryParse(type, out Type);
        if (trans.ToLower().Equals("yes"))
        {
            TransArmor = true;
        }
        else
        {
            TransArmor = false;
        }
    }
}

public class ConfigPlant_Normal_ATK : GConfigDataTable<ConfigPlant_Normal_ATKItem>
{
    public ConfigPlant_Normal_ATK() : base("ConfigPlant_Normal_ATK")
    {
    }

    protected override void OnDataLoaded()
    {
        RebuildIndexField<int>("ID");
    }
    /// <summary>
    /// Builds a new parsed object on every call, so changing the result leaves the stored row
    /// untouched; returns null when no row has that ID.
    /// </summary>
    public ConfigPlant_Normal_ATKItem_Parse GetItem(int ID)
    {
        var data= FindRecordByIndex("ID", ID);
        if (data != null)
        {
            var dataRet = new ConfigPlant_Normal_ATKItem_Parse()
            {
                ID = data.ID,
                CoutdownTime = data.CoutdownTime,
                Dame = data.Dame,
                ATK_Mod = data.ATK_Mod,
                Range = data.Range,
                UpgradeDame = data.UpgradeDame,
                Description_Eng = data.Description_Eng
            };
            dataRet.Parse(data.Direction,data.Type,data.TransArmor);
            return dataRet;
        }

        return null;
    }
    public List<ConfigPlant_Normal_ATKItem> GetAllItem()
    {
        return records;
    }
    
}
#endregion
#region DataRecord for config ConfigPlant_Skill_Define

[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigPlant_Skill_DefineItem
{
    public int ID;
    public string Description;
    public string UpgradeDetail;
    public string Description_Eng;
}
public class ConfigPlant_Skill_Define : GConfigDataTable<ConfigPlant_Skill_DefineItem>
{
    public ConfigPlant_Skill_Define() : base("Plants_Skill_Config")
    {
    }

    protected override void OnDataLoaded()
    {
        RebuildIndexField<int>("ID");
    }
    public ConfigPlant_Skill_DefineItem GetItem(int ID)
    {
        return FindRecordByIndex("ID", ID);
    } 
    public List<ConfigPlant_Skill_DefineItem> GetAllItem()
    {
        return records;
    }
    
}
#endregion

#region DataRecord for config PlantsData

/// <summary>
/// Unit is kept as text here and converted to a PlantType by ConfigPlantItem_Parse.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigPlantItem
{
    public int ID;
    public string Name;
    public int Aura_ID;
    public int Skill_ID;
    public int Normal_ATK_ID;
    public string Unit;
    public int UpgradeCost;
}
/// <summary>
/// Copies every column except the raw Unit text, which stays unset; the plant type is read from
/// Unit_P instead.
/// </summary>
public class ConfigPlantItem_Parse:ConfigPlantItem
{
    public PlantType Unit_P;
    public ConfigPlantItem_Parse(ConfigPlantItem data)
    {
        ID = data.ID;
        Name = data.Name;
        Aura_ID = data.Aura_ID;
        Skill_ID = data.Skill_ID;
        Normal_ATK_ID = data.Normal_ATK_ID;
        Enum.TryParse(data.Unit, out Unit_P);
        UpgradeCost = data.UpgradeCost;
    }
}
public class ConfigPlants : GConfigDataTable<ConfigPlantItem>
{
    public ConfigPlants() : base("Plants_Config")
    {
    }

    protected override void OnDataLoaded()
    {
        RebuildIndexField<int>("ID");
    }
    /// <summary>
    /// Returns a fresh wrapper on each call, or null for an unknown ID.
    /// </summary>
    public ConfigPlantItem_Parse GetItem(int ID)
    {
        var data=FindRecordByIndex("ID", ID);
        if (data != null)
            return new ConfigPlantItem_Parse(data);
        return null;
    }
    
}
#endregion

#region DataRecord for config MotherTree

/// <summary>
/// Eighteen columns, read in this order; the three Description_Eng columns are separate texts.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigMotherTreeItem
{
    public int ID;
    public string Name;
    public float Aura;
    public string AuraDescription;
    public string Skill;
    public int Hp; 
    public float CD_ATK; 
    public int Dame; 
    public float Range; 
    public int DEF; 
    public string ATK_DIR;
    public int Upgrade_Cost;
    public int Upgrade_HP;
    public int Upgrade_ATK;
    public int Upgrade_DEF;
    public string Description_Eng;
    public string Description_Eng2;
    public string Description_Eng3;
}

public class ConfigMotherTrees : GConfigDataTable<ConfigMotherTreeItem>
{
    public ConfigMotherTrees() : base("ConfigMotherTrees")
    {
    }

    protected override void OnDataLoaded()
    {
        RebuildIndexField<int>("ID");
    }
    public ConfigMotherTreeItem GetItem(int ID)
    {
        return FindRecordByIndex("ID", ID);
    } 
    public List<ConfigMotherTreeItem> GetAllItem()
    {
        return records;
    }
    
}
#endregion

#region DataRecord for config BuffUnit

/// <summary>
/// Unit is raw text that ConfigBuffUnitItem_Parse converts to a PlantType.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigBuffUnitItem
{
    public int ID;
    public string Unit;
    public string Effect;
}
/// <summary>
/// Keeps ID and Effect and converts Unit into Unit_P, without copying the Unit string.
/// </summary>
public class ConfigBuffUnitItem_Parse:ConfigBuffUnitItem
{
    public PlantType Unit_P;
    public ConfigBuffUnitItem_Parse(ConfigBuffUnitItem data)
    {
        ID = data.ID;
        Enum.TryParse(data.Unit, out Unit_P);
        Effect = data.Effect;
    }
}
public class ConfigBuffUnit : GConfigDataTable<ConfigBuffUnitItem>
{
    public ConfigBuffUnit() : base("ConfigBuffUnit")
    {
    }

    protected override void OnDataLoaded()
    {
        RebuildIndexField<int>("ID");
    }
    /// <summary>
    /// Wraps the row in a new object per call, or returns null when the ID is not found.
    /// </summary>
    public ConfigBuffUnitItem_Parse GetItem(int ID)
    {
        var data=FindRecordByIndex("ID", ID);
        if (data != null)
            return new ConfigBuffUnitItem_Parse(data);
        return null;
    }
    
}
#endregion



#region DataRecord for config ConfigString

/// <summary>
/// One localized text per row, keyed by a string ID with a VN and an EN column.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigStringItem
{
    public string ID;
    public string VN;
    public string EN;
    /// <summary>
    /// FieldOptional lets the last column be missing from a line; the attribute applies to note
    /// below.
    /// </summary>
    [FieldOptional()]

    public string note;
}

public class ConfigString:GConfigDataTable<ConfigStringItem>
{
    public ConfigString() : base("zLocalization_Config")
    {
    }

    protected override void OnDataLoaded()
    {
        // The only table keyed by a string column; every other table here uses an int key.
        RebuildIndexField<string>("ID");
    }

    public ConfigStringItem GetStringItem(string ID)
    {
        return FindRecordByIndex("ID", ID);
    } 
    
    public List<ConfigStringItem> GetAllStringItem()
    {
        return records;
    }
}
#endregion

#region DataRecord for config ConfigLockTile

/// <summary>
/// This record has no ID column, so its table is keyed by Wave instead.
/// </summary>
[DelimitedRecord("\t"), IgnoreFirst(1), IgnoreCommentedLines("//"), IgnoreEmptyLines(true)]
public class ConfigLockTileItem
{
    public int Wave;
    public float MoveCost;
    public float DispellCost;
    public int Lock0Tile;
    public int Lock1Tile;
    public int Lock2Tile;
    public int Lock3Tile;
    public int Lock4Tile;
    public int Lock5Tile;
    public int Total;
}

public class ConfigLockTile : GConfigDataTable<ConfigLockTileItem>
{
    public ConfigLockTile() : base("ConfigLockTile")
    {
    }

    protected override void OnDataLoaded()
    {
        // Indexed on Wave, so the ID argument of GetItem is a wave number.
        RebuildIndexField<int>("Wave");
    }
    
    public ConfigLockTileItem GetItem(int ID)
    {
        return FindRecordByIndex("Wave", ID);
    } 
    
    
    public List<ConfigLockTileItem> GetAllItem()
    {
        return records;
    }

}
#endregion


#endregion
