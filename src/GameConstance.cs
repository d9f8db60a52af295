/*
 * Holds fixed strings used across the game: two tag names, an app version label and paths to
 * prefabs for several UI elements.
 */
using System.Xml.Serialization;
using UnityEngine;
using FileHelpers;
using DG.Tweening;

public static class GameConstance
{ 
    /// <summary>
    /// These two tags are not readonly, so any code can reassign them at runtime.
    /// </summary>
    public static string PlayerTag = "Player";
    public static string DetailsPanelTag = "DetailsPanel";

    public static readonly string VERSION_APP = "v0.01";
    public static readonly string Prefab_Btn_BugSystem_Path = "Prefabs/BugSystem/BtnKill";
    public static readonly string Prefab_Element_Storage_Path = "Prefabs/StorageSystem/StorageElement";
    public static readonly string Prefab_Element_Storage_Empty_Path = "Prefabs/StorageSystem/StorageElementEmpty";
    public static readonly string Prefab_BonusItem_Path = "Prefabs/LoginBonus/BonusItem";
    public static readonly string Prefab_QuestReward_Path = "Prefabs/QuestSystem/QuestReward";
}
