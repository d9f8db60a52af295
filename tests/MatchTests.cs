/*
 * Plays a match end to end through the Play harness and checks the result after each step. Each
 * test restarts a scene and feeds it scripted commands: button presses, waits, and pointer down,
 * move and up at world coordinates. It then compares the text dumped by "screen" with the live
 * state of the GamePlayController singleton. The slot and plant helpers read Gc.DicPlants, so they
 * only make sense after Start or Play.Start. Private fields are read by reflection through Field
 * and written through Scenes.Set. Several tests seed Random and then replay the same rolls, so
 * their expected values match the game's own draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Every test begins with Start or Play.Start, because the tests share the game's singletons and
/// each needs a freshly loaded scene.
/// </summary>
public class MatchTests : LoggedTest
{
    /// <summary>
    /// The property is evaluated on every access, so after a restart it returns whatever controller
    /// instance is current at that moment.
    /// </summary>
    static GamePlayController Gc => GamePlayController.Instance;

    /// <summary>
    /// Sets survival mode, loads Home with the given seed, and presses play with argument 0, then
    /// waits 3 s. When plant IDs are passed, a map with mother ID 0 and that plant list is saved
    /// before play is pressed. Passing no IDs leaves the saved map unchanged.
    /// </summary>
    static void Start(int seed, params int[] garden)
    {
        Singleton<SaveDataManager>.Instance.GameMode = GMode.Surviral;
        Play.Start(SceneName.Home, seed);
        if (garden.Length > 0)
        {
            Singleton<SaveDataManager>.Instance.SaveMap(new MapInfoData { MotherID = 0, listPlants = garden.ToList() });
        }
        Play.Run("button MenuScreen.OnbtnPlayClicked 0", "wait 3");
    }

    /// <summary>
    /// Returns the text after "label: " on the first matching line of the screen dump, with any
    /// trailing \r removed, or null when no line matches; tests use the null result to check that a
    /// label is hidden. Example: the line "txtEnergy: 20" with label "txtEnergy" gives
    /// Substring(11), which is "20".
    /// </summary>
    static string Read(string label)
    {
        return Play.Run("screen").Split('\n').Where(l => l.StartsWith(label + ": ")).Select(l => l.Substring(label.Length + 2).TrimEnd('\r')).FirstOrDefault();
    }

    /// <summary>
    /// Walks from the runtime type up through each base type, using DeclaredOnly at each level, so
    /// a private field declared in a base class is still found. If no class declares the name, the
    /// loop steps past object to a null type and throws NullReferenceException.
    /// </summary>
    static object Field(object target, string name)
    {
        FieldInfo field = null;
        for (Type t = target.GetType(); field == null; t = t.BaseType)
        {
            field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        }
        return field.GetValue(target);
    }

    /// <summary>
    /// Turns a slot index into the "x y" text that pointer commands take. Slots 0–3 sit at y 4 and
    /// slots 4–7 at y 0.3, and slot % 4 picks the column. Example: slot 5 gives "-2.12 0.3".
    /// </summary>
    static string At(int slot)
    {
        return new[] { "-6", "-2.12", "1.76", "5.64" }[slot % 4] + (slot < 4 ? " 4" : " 0.3");
    }

    /// <summary>
    /// Two press-and-release pairs at the same point, followed by a 0.4 s wait. Tests use it to
    /// upgrade a plant, to level up the mother tree at "-11 -3", and to dispel a locked tile.
    /// </summary>
    static string[] DoubleTap(string at)
    {
        return new[] { "down " + at, "up", "down " + at, "up", "wait 0.4" };
    }

    /// <summary>
    /// Reverse lookup from plant to slot key. First throws if the plant is not in the dictionary.
    /// </summary>
    static int Slot(Plant plant)
    {
        return Gc.DicPlants.First(kv => kv.Value == plant).Key;
    }

    /// <summary>
    /// Keeps dictionary order, which is why tests can take Plants()[0] as "the first plant".
    /// </summary>
    static List<Plant> Plants()
    {
        return Gc.DicPlants.Values.Where(p => p != null).ToList();
    }

    /// <summary>
    /// Throws when every slot holds a plant.
    /// </summary>
    static int EmptySlot()
    {
        return Gc.DicPlants.First(kv => kv.Value == null).Key;
    }

    static void KillWave()
    {
        // Kills every current undead directly, then waits 3.1 s. After that wait, callers expect
        // the manage phase and the next wave number.
        Gc.CurrentActiveUndeads.ForEach(u => u.Die());
        Play.Run("wait 3.1");
    }

    static bool Linked(Plant plant)
    {
        // The active state of the BuffSameUnitFx child is the visible marker of the link buff. A
        // plant without that child makes Find return null and this line throw.
        return plant.transform.Find("Effect/BuffSameUnitFx").gameObject.activeSelf;
    }

    static int PreLocks()
    {
        // Counts tiles marked to lock, meaning the pre-lock renderers that are currently shown.
        return Scenes.PlantSlots.preLocksRenderers.Count(g => g.activeSelf);
    }

    [Fact]
    public void WavesSpawnFightAndTheLastKillOpensTheNextWaveOfStrongerUndead()
    {
        Start(1);
        // Summoning costs 10 of the starting 30 energy, hence 20. After 8 s the game is still in
        // the manage phase with nothing spawned or marked.
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "wait 8");
        Assert.Equal("20", Read("txtEnergy"));
        Assert.Equal(EGameplayState.ManagePhrase, Gc.CurrentGameplayState);
        Assert.Empty(Gc.CurrentActiveUndeads);
        Assert.Equal(0, PreLocks());

        Play.Run("wait 1.5");
        Assert.Equal(EGameplayState.PlayingPhrase, Gc.CurrentGameplayState);
        Assert.Equal(5, Gc.CurrentActiveUndeads.Count);
        var spawned = Gc.CurrentActiveUndeads;
        Assert.All(spawned, u => Assert.Equal(ECharStatus.Moving, u.CurrentStatus));

        float treeHP = Gc.CurrentMotherTree.CurrentHP;
        bool shown = false;
        // Polls for up to 60 half-second steps (30 s) until the tree has lost HP, at least one
        // undead has died and a damage number has appeared. Each step also checks that no undead
        // is above its default HP.
        for (int i = 0; i < 60 && (Gc.CurrentMotherTree.CurrentHP >= treeHP || Gc.GetTotalUndeadsKilled == 0 || !shown); i++)
        {
            Play.Run("wait 0.5");
            // Damage popups are found as TextMesh objects whose text starts with "-".
            shown |= Object.FindObjectsOfType<TextMesh>().Any(t => t.text.StartsWith("-"));
            Assert.All(Gc.CurrentActiveUndeads, u => Assert.True(u.CurrentHP <= u.DefaultHP));
        }
        Assert.True(shown);
        Assert.True(Gc.CurrentMotherTree.CurrentHP < treeHP);
        Assert.True(Gc.GetTotalUndeadsKilled > 0);
        Assert.True(int.Parse(Read("txtEnergy")) > 20);

        var undead = Gc.CurrentActiveUndeads;
        // The expected energy is the current value plus each remaining undead's gain, so clearing
        // the wave must credit every kill.
        int energy = int.Parse(Read("txtEnergy")) + undead.Sum(u => u.GetEnergyGain);
        KillWave();
        Assert.Equal(EGameplayState.ManagePhrase, Gc.CurrentGameplayState);
        Assert.Equal(2, Gc.CurrentWave);
        // The count is 5 because it totals the whole wave, including undead that died during the
        // polling loop.
        Assert.Equal(5, Gc.GetTotalUndeadsKilled);
        Assert.Equal(energy.ToString(), Read("txtEnergy"));

        // Sums each first-wave undead's HP, ATK and DEF minus its movement. The same objects are
        // reactivated for wave 2 (checked below), so the next wave must either bring more undead
        // or make these ones stronger.
        Func<float> stats = () => spawned.Sum(u => u.UndeadData.Hp + u.UndeadData.ATK + u.UndeadData.DEF - u.UndeadData.Movement);
        float before = stats();
        Play.Run("wait 11");
        Assert.Equal(EGameplayState.PlayingPhrase, Gc.CurrentGameplayState);
        Assert.Equal("Wave 2", Read("txtWave"));
        Assert.All(spawned, u => Assert.True(u.gameObject.activeSelf));
        Assert.True(Gc.CurrentActiveUndeads.Count > 5 || stats() > before);
    }

    [Fact]
    public void SummonDragTapsLongPressTreeSkillAndToken()
    {
        Start(4);
        var skill = Object.FindObjectsOfType<Image>().First(i => i.name == "btnMotherTreeSkill");
        Play.Run("button GameplayScreen.OnbtnMothreeSkillClicked");
        // Pressing the skill at the start of a match leaves the fill at 0.
        Assert.Equal(0f, skill.fillAmount);
        Play.Run("button GameplayScreen.OnbtnSummonClicked");
        Assert.Equal("20", Read("txtEnergy"));
        Assert.Single(Plants());
        // From 20, two more summons reach 0. The third is refused with a tooltip, so only 3 plants
        // exist.
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked");
        Assert.Equal("0", Read("txtEnergy"));
        Assert.Equal("Not enough Energy", Read("txtTooltip"));
        Assert.Equal(3, Plants().Count);
        Assert.Contains(Singleton<SaveDataManager>.Instance.GetMap().listPlants, id => id == Plants()[0].GetID);

        var plant = Plants()[0];
        // A 1 s press on a plant shows its name.
        Play.Run("down " + At(Slot(plant)), "wait 1", "up");
        Assert.Equal(plant.GetName, Read("txtName"));

        // After 7 s the tooltip has expired, and by then the tree skill has charged to full.
        Play.Run("wait 7", "button GameplayScreen.OnbtnSummonClicked", "wait 3");
        Assert.Null(Read("txtTooltip"));
        Assert.Equal(1f, skill.fillAmount);
        Play.Run("button GameplayScreen.OnbtnMothreeSkillClicked");
        Assert.Equal(0f, skill.fillAmount);

        KillWave();
        Assert.Equal("0", Read("txtToken"));
        Play.Run("button GameplayScreen.OnTokenClicked", "wait 1");
        // Triggers the token drop effect directly; the token counts are only checked after the 0.6
        // s wait.
        GameplayScreen.Instance.PlayFxTokenPvUDrop(Vector3.zero);
        Play.Run("wait 0.6");
        string token = Read("txtToken");
        Assert.NotEqual("0", token);
        Play.Run("button GameplayScreen.OnTokenClicked", "wait 1.6");
        Assert.NotEqual(token, Read("txtToken"));
        // The shown token and the saved Token agree.
        Assert.Equal(float.Parse(Read("txtToken")), Singleton<SaveDataManager>.Instance.Token);

        int energy = int.Parse(Read("txtEnergy"));
        int to = EmptySlot();
        // Dragging a plant to an empty slot moves it there and costs 5 energy.
        Play.Run("down " + At(Slot(plant)), "move " + At(to), "up", "wait 0.5");
        Assert.Same(plant, Gc.DicPlants[to]);
        Assert.Equal((energy - 5).ToString(), Read("txtEnergy"));

        var label = plant.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        float dame = (float)Field(plant, "Dame");
        Play.Run(DoubleTap(At(to)));
        // An upgrade costs GetUpgradeCost. It raises the level label to end in 2 and increases the
        // private Dame field.
        Assert.Equal((energy - 5 - plant.GetUpgradeCost).ToString(), Read("txtEnergy"));
        Assert.EndsWith("2", label.text);
        Assert.True((float)Field(plant, "Dame") > dame);

        float hp = Gc.CurrentMotherTree.CurrentHP;
        // Double tapping the tree at "-11 -3" levels it to 2, raises its HP and costs 10 more:
        // (energy − 15 − upgrade) against (energy − 5 − upgrade).
        Play.Run(DoubleTap("-11 -3"));
        Assert.EndsWith("2", Read("txtMothertreeLv"));
        Assert.True(Gc.CurrentMotherTree.CurrentHP > hp);
        Assert.Equal((energy - 15 - plant.GetUpgradeCost).ToString(), Read("txtEnergy"));

        Play.Run("wait 12");
        var tree = Gc.CurrentMotherTree.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState;
        int attacks = 0;
        // Counts Spine "attack" events from the tree's animation.
        tree.Event += (entry, e) => attacks += e.Data.Name == "attack" ? 1 : 0;
        Gc.SkillAddMotherTreeSpeed(100, 0);
        // Runs the wait on another task with a 10 s limit, so a stalled wait fails the assertion
        // instead of hanging the test.
        Assert.True(Task.Run(() => Play.Run("wait 5")).Wait(TimeSpan.FromSeconds(10)));
        Assert.NotEqual(0, attacks);
    }

    [Fact]
    public void HudFollowsTheMatchPanelsToggleAndBothEndsShowTheResult()
    {
        Play.Start(SceneName.Home, 1);
        // Play argument 1 starts the mode that has the opponent view. Three seconds in, the HUD
        // shows 1:57 left and wave 1 nine seconds away.
        string screen = Play.Run("button MenuScreen.OnbtnPlayClicked 1", "wait 3", "screen");
        Assert.Contains("txtTimer: 1:57", screen);
        Assert.Contains("txtCountdownNextWave: Wave 1 in 9s", screen);
        Assert.Contains("txtEnergy: 30", screen);
        Assert.Contains("txtToken: 0", screen);
        Assert.Contains("txtMotherTreeHP: 100%", screen);
        Play.Run("button GameplayScreen.OnbtnOpponentViewClicked");
        Assert.Equal("Return", Read("txtOpponentView"));
        // The toggle switches GameMode to the opponent view and relabels the button; a second
        // press restores the label.
        Assert.Equal(GMode.Arena_OpponentView, Singleton<SaveDataManager>.Instance.GameMode);
        Play.Run("button GameplayScreen.OnbtnOpponentViewClicked");
        Assert.Equal("Opponent\\nView", Read("txtOpponentView"));

        var panel = GameplayScreen.Instance.transform.Find("PanelUpgradeUndead").GetComponent<CanvasGroup>();
        var profile = (RectTransform)GameplayScreen.Instance.transform.Find("PanelProfile");
        Assert.Equal(0f, panel.alpha);
        // One press each on upgrade-undead and avatar fades the panel in and widens the profile
        // from 256 to 800. A second pair hides the panel and shrinks the profile back.
        Play.Run("button GameplayScreen.OnbtnUpgradeUndeadClick", "button GameplayScreen.OnbtnAvatarClicked", "wait 1.1");
        Assert.Equal(1f, panel.alpha);
        Assert.Equal(800f, profile.sizeDelta.x);
        Play.Run("button GameplayScreen.OnbtnUpgradeUndeadClick", "button GameplayScreen.OnbtnAvatarClicked", "wait 1.1");
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(256f, profile.sizeDelta.x);
        Play.Run("button GameplayScreen.OnbtnSettingClicked");
        Assert.Equal("On", Read("txtMusic"));

        Play.Run("wait 8");
        Assert.Equal("Wave 1", Read("txtWave"));
        Assert.Equal("100%", Read("txtAllUndeadHP"));
        // Once wave 1 has started, the timer reads 1:59 again.
        Assert.StartsWith("1:59", Read("txtTimer"));
        // Lethal damage to the tree ends the game immediately. The result dialog only appears
        // after 3.1 s, and it shows 0 waves completed.
        Gc.CurrentMotherTree.RecievedDame(1e6f);
        Assert.Equal("0%", Read("txtMotherTreeHP"));
        Assert.Equal(EGameplayState.EndGame, Gc.CurrentGameplayState);
        Assert.Null(Read("lblResult"));
        screen = Play.Run("wait 3.1", "screen");
        Assert.Contains("lblResult: Result", screen);
        Assert.Contains("txtWave: 0", screen);
        Assert.Contains("txtKills: " + Gc.GetTotalUndeadsKilled, screen);
        Assert.Contains("scene: scene_home", Play.Run("button UIResultDlg.OnbtnHomeClicked", "wait 0.5", "screen"));

        Start(1);
        Play.Run("wait 10");
        // Setting the private timer to 1 s ends the match by time, with a result of 0 waves, 0
        // kills and 0 tokens.
        Scenes.Set(GameplayScreen.Instance, "timer", 1f);
        Play.Run("wait 1");
        Assert.Equal("0:00", Read("txtTimer"));
        Assert.Equal(EGameplayState.EndGame, Gc.CurrentGameplayState);
        Assert.Contains("lblResult: Result\nbtnHome: Home\ntxtWave: 0\ntxtKills: 0\ntxtToken: 0", Play.Run("wait 3.1", "screen"));
        // After the end, further tree damage, kills and time change nothing: the game stays on
        // wave 1 and the kill count stays at 0.
        Gc.CurrentMotherTree.RecievedDame(1e6f);
        KillWave();
        Play.Run("wait 15");
        Assert.Equal((1, EGameplayState.EndGame, "Wave 1"), (Gc.CurrentWave, Gc.CurrentGameplayState, Read("txtWave")));
        Assert.Contains("txtKills: 0", Play.Run("wait 3.1", "screen"));

        Start(1);
        Play.Run("wait 10");
        Gc.CurrentActiveUndeads.ForEach(u => u.Die());
        // Clearing the wave this way returns to the manage phase within 1.1 s.
        Play.Run("wait 1.1");
        Assert.Equal(EGameplayState.ManagePhrase, Gc.CurrentGameplayState);
        // When time runs out during the manage phase, the wave counter reads 2 but "Wave 1" stays
        // shown. No undead spawn, and the result counts 1 wave and 5 kills.
        Scenes.Set(GameplayScreen.Instance, "timer", 0.1f);
        Play.Run("wait 15");
        Assert.Equal((2, EGameplayState.EndGame, "Wave 1"), (Gc.CurrentWave, Gc.CurrentGameplayState, Read("txtWave")));
        Assert.Empty(Gc.CurrentActiveUndeads);
        Assert.Contains("txtWave: 1\ntxtKills: 5", Play.Run("screen"));
    }

    [Fact]
    public void TheMotherTreesAuraReachesEachSummonedPlantOfItsTypeOnce()
    {
        Start(1, 2, 6);
        // Raises the private energy field so that both summons are affordable.
        Scenes.Set(Gc, "currEnergy", 100);
        Play.Run("button GameplayScreen.OnbtnSummonClicked");
        // With garden (2, 6), the first summon gives plant 2.
        Assert.Equal(2, Plants()[0].GetID);
        Play.Run("button GameplayScreen.OnbtnSummonClicked");
        foreach (var plant in Plants())
        {
            float dame = AvConfigManager.configPlantNormalATK.GetItem(AvConfigManager.configPlants.GetItem(plant.GetID).Normal_ATK_ID).Dame;
            // Each plant's Dame must equal its configured normal-attack Dame, times 1.2 for Fire
            // plants, to three decimals. Example: a base of 50 must be 60, not 72, which is what a
            // second application of the aura would give.
            Assert.Equal(plant.GetPlantType == PlantType.Fire ? dame * 1.2f : dame, (float)Field(plant, "Dame"), 3);
        }
    }

    [Fact]
    public void TheSlowSkillSpeedsUpThePlantItShowsTheEffectOn()
    {
        Start(1, 4, 0, 2, 5, 7, 8, 10, 6);
        Scenes.Set(Gc, "currEnergy", 100);
        // Eight summons on a garden of eight IDs fill all eight slots.
        for (int i = 0; i < 8; i++)
        {
            Play.Run("button GameplayScreen.OnbtnSummonClicked");
        }
        var speeds = Plants().ToDictionary(p => p, p => p.AttackSpeed);
        Play.Run("wait 15");
        var marked = Object.FindObjectsOfType<DisposableEffect>().Select(fx => Field(fx, "target")).ToList();
        Assert.Contains(Plants(), p => marked.Contains(p.gameObject));
        // The targets of the effects must include at least one plant, and a plant's AttackSpeed
        // drops below its recorded value exactly when it is a target.
        Assert.All(Plants(), p => Assert.Equal(marked.Contains(p.gameObject), p.AttackSpeed < speeds[p]));
    }

    /// <summary>
    /// A tenth of the plant's configured normal-attack Dame; the fire link test expects each plant
    /// to lose this amount. Example: a base of 40 gives 4.
    /// </summary>
    static float Bonus(Plant plant)
    {
        return AvConfigManager.configPlantNormalATK.GetItem(AvConfigManager.configPlants.GetItem(plant.GetID).Normal_ATK_ID).Dame / 10f;
    }

    [Fact]
    public void ThreeLinkedFirePlantsGetTheLinkBuffAndLoseItWhenTheChainBreaks()
    {
        Start(3, 0, 1, 2);
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked");
        var fire = Plants();
        // Seed 3 puts the three plants in slots 1, 2 and 5. Slot 1 sits directly above slot 5, so
        // the chain 2–1–5 is connected.
        Assert.Equal(new[] { 1, 2, 5 }, fire.Select(Slot).OrderBy(i => i));
        Assert.All(fire, p => Assert.True(Linked(p)));

        var dame = fire.Select(p => (float)Field(p, "Dame")).ToList();
        Play.Run("wait 11");
        KillWave();
        // Clearing wave 1 first puts the game in the manage phase, where the drag from 5 to 7 goes
        // through. Slot 7 is not next to the others, so every plant loses its Bonus.
        Play.Run("down " + At(5), "move " + At(7), "up", "wait 0.4");
        Assert.All(fire, p => Assert.False(Linked(p)));
        Assert.Equal(fire.Select((p, i) => dame[i] - Bonus(p)), fire.Select(p => (float)Field(p, "Dame")));
        // Moving the plant to slot 6, which sits below slot 2, rejoins the chain and restores each
        // plant's exact earlier Dame.
        Play.Run("down " + At(7), "move " + At(6), "up");
        Assert.All(fire, p => Assert.True(Linked(p)));
        Assert.Equal(dame, fire.Select(p => (float)Field(p, "Dame")));

        Start(1, 3, 4, 9);
        Scenes.Set(Gc, "currEnergy", 100);
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked");
        var wind = Plants();
        for (int i = 0; i < 3; i++)
        {
            // Moves the three wind plants to slots 0, 2 and 7, where none of them touch.
            Gc.SwapPlants(Slot(wind[i]), new[] { 0, 2, 7 }[i]);
        }
        Assert.All(wind, p => Assert.False(Linked(p)));
        var speeds = wind.ToDictionary(p => p, p => p.AttackSpeed);
        // Swapping 7 with 1 gives the row 0–1–2, which links all three plants and scales each
        // AttackSpeed by 0.9. Swapping back restores the recorded values.
        Gc.SwapPlants(7, 1);
        Assert.All(wind, p => Assert.True(Linked(p)));
        Assert.All(wind, p => Assert.Equal(speeds[p] * 0.9f, p.AttackSpeed, 4));
        Gc.SwapPlants(1, 7);
        Assert.All(wind, p => Assert.False(Linked(p)));
        Assert.All(wind, p => Assert.Equal(speeds[p], p.AttackSpeed, 4));
    }

    [Fact]
    public void DialogsOpenByNameShowTheirDataAndCallBack()
    {
        Play.Start(SceneName.Gameplay);
        var ui = SingletonMonoAwake<UIManager>.Instance;
        int ok = 0, close = 0;
        // Passing false hides the close button. OK runs the ok callback once and removes the
        // dialog from view.
        ui.ShowDialog(DialogName.UIMessageBox, new MessageBoxData("Sure?", false, "Yes", () => ok++, () => close++));
        string screen = Play.Run("screen");
        Assert.Contains("txtContent: Sure?\ntxtOk: Yes", screen);
        Assert.False(Play.Find<UIMessageBox>().transform.Find("btnClose").gameObject.activeSelf);
        Play.Run("button UIMessageBox.OnbtnOkClicked");
        Assert.Equal(1, ok);
        Assert.Null(Play.Find<UIMessageBox>());

        // Without the flag, the OK label defaults to "OK" and the close button is shown.
        ui.ShowDialog(DialogName.UIMessageBox, new MessageBoxData("Again", () => ok++, () => close++));
        Assert.Contains("txtContent: Again\ntxtOk: OK", Play.Run("screen"));
        Assert.True(Play.Find<UIMessageBox>().transform.Find("btnClose").gameObject.activeSelf);
        Play.Run("button UIMessageBox.OnbtnCloseClicked");
        Assert.Equal((1, 1), (ok, close));
        // Exactly one UIMessageBox child exists after two shows, so the second show reused the
        // first dialog.
        Assert.Single(Enumerable.Range(0, ui.transform.childCount), i => ui.transform.GetChild(i).name.StartsWith("UIMessageBox"));

        ui.ShowDialog(DialogName.UISettingDlg, null);
        Assert.Equal("On", Read("txtSound"));
        Play.Run("button UISettingDlg.OnbtnMusicClicked", "button UISettingDlg.OnbtnCloseClicked");
        Assert.Null(Read("txtMusic"));
        // The music choice is stored in PlayerPrefs; 1 is only the fallback. Reopening the dialog
        // reads it back as "Off".
        Assert.Equal(0, PlayerPrefs.GetInt(Constant.MusicKey, 1));
        ui.ShowDialog(DialogName.UISettingDlg, null);
        Assert.Equal("Off", Read("txtMusic"));

        ui.ShowDialog(DialogName.UIResultDlg, new ResultData { waveCompleted = 3, undeadKills = 12, tokenEarned = 0.5f });
        Assert.Contains("txtWave: 3\ntxtKills: 12\ntxtToken: 0.5", Play.Run("screen"));
        ui.HideDialog(DialogName.UIResultDlg);
        Assert.Null(Play.Find<UIResultDlg>());

        // A tooltip shown with true is gone after 2.1 s, while one shown with false stays.
        ui.ShowTooltip("Wait", true);
        Assert.Equal("Wait", Read("txtTooltip"));
        Play.Run("wait 2.1");
        Assert.Null(Read("txtTooltip"));
        ui.ShowTooltip("Stay", false);
        Play.Run("wait 2.1");
        Assert.Equal("Stay", Read("txtTooltip"));
    }

    [Fact]
    public void LockTileRollLocksAsManyDistinctTilesAsItsPercentBandAndLocksThePlantsOnThem()
    {
        Start(1);
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked");
        var seen = new HashSet<int>();
        foreach (int wave in new[] { 1, 11, 41, 71, 100, 150 })
        {
            // Waves above 100 use row 100.
            var row = AvConfigManager.configLockTile.GetItem(Math.Min(wave, 100));
            int[] bands = { row.Lock0Tile, row.Lock1Tile, row.Lock2Tile, row.Lock3Tile, row.Lock4Tile, row.Lock5Tile };
            for (int seed = 0; seed < 16; seed++)
            {
                Random.InitState(seed);
                int roll = Random.Range(0, 100), locks = 0;
                // Recomputes the expected lock count: it adds one for each cumulative band that
                // the roll reaches, up to 5. Example: bands 50, 30, 10, … with a roll of 85 give
                // 50 ≤ 85 and 80 ≤ 85, but 90 > 85, so 2 tiles lock.
                while (locks < 5 && roll >= bands.Take(locks + 1).Sum())
                {
                    locks++;
                }
                // Clears earlier marks and unlocks the plants so that each roll starts from the
                // same board.
                Scenes.PlantSlots.DisableAll();
                Plants().ForEach(p => p.UpdateCharStatus(ECharStatus.Idle));
                // Reseeding makes LockTiles draw the same first Random.Range(0, 100) as the roll
                // computed above, and the count assertion relies on that.
                Random.InitState(seed);
                Gc.LockTiles(wave);
                Assert.Equal(locks, PreLocks());
                // A plant is Locked exactly when its own tile is marked.
                Assert.All(Plants(), p => Assert.Equal(Scenes.PlantSlots.preLocksRenderers[Slot(p)].activeSelf, p.CurrentStatus == ECharStatus.Lock));
                seen.Add(locks);
            }
        }
        // The 6 waves × 16 seeds must produce every count from 0 to 5.
        Assert.Equal(6, seen.Count);
    }

    /// <summary>
    /// Moves the plant with ID i from its current slot to slots[i], handling IDs 0, 1 and 2 in
    /// turn.
    /// </summary>
    static void Place(params int[] slots)
    {
        for (int id = 0; id < slots.Length; id++)
        {
            Gc.SwapPlants(Slot(Plants().First(p => p.GetID == id)), slots[id]);
        }
    }

    [Fact]
    public void LinkBuffChainsAlongARowAndAcrossRowsButNotOverTheRowEndOrALockedPlant()
    {
        Start(1, 0, 1, 2);
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked");
        // Energy is raised so that the many swaps below stay affordable.
        Scenes.Set(Gc, "currEnergy", 1000);
        // Slots 0–3 form the top row and 4–7 the bottom row, with slot n above slot n + 4. {2, 3,
        // 4} fails because 3 ends its row. {0, 4, 7} and {4, 5, 7} each leave one plant
        // unconnected. {1, 5, 6} and {3, 7, 6} join across rows.
        var cases = new Dictionary<int[], bool>
        {
            { new[] { 0, 1, 2 }, true }, { new[] { 2, 3, 4 }, false }, { new[] { 1, 5, 6 }, true },
            { new[] { 0, 4, 7 }, false }, { new[] { 4, 5, 7 }, false }, { new[] { 3, 7, 6 }, true },
        };
        foreach (var c in cases)
        {
            Place(c.Key);
            Assert.All(Plants(), p => Assert.Equal(c.Value, Linked(p)));
        }
        // A locked plant at slot 7 breaks the chain. The 0 ↔ 1 swap only makes the link state
        // update again.
        Gc.DicPlants[7].UpdateCharStatus(ECharStatus.Lock);
        Gc.SwapPlants(0, 1);
        Assert.All(Plants(), p => Assert.False(Linked(p)));
    }

    [Fact]
    public void UndeadTakeDamageLessDefenceExceptPiercingAndGetBack100FromTheGuardedSide()
    {
        Start(1);
        var undead = Object.Instantiate(Resources.Load<GameObject>("Undead/2")).GetComponent<Undead>();
        undead.Init(Gc, AvConfigManager.configUndeads.GetItem(2), AvConfigManager.configUndeadsPosition.GetItem(2), CharObjectType.Undead);
        // Undead 2 starts with 2700 HP, 15 DEF and a guarded Top side.
        Assert.Equal((2700f, 15f, UndeadDefence.Top), (undead.CurrentHP, undead.CurrentDef, undead.UndeadData.DEF_MOD_P));
        // A front hit of 100 loses 100 − 15 = 85, giving 2615. Hits on the guarded Top side change
        // nothing, and a plain hit of 10 does not exceed the defence of 15.
        undead.RecievedDame(100, ATK_Direction.Front, false);
        Assert.Equal(2615f, undead.CurrentHP);
        undead.RecievedDame(100, ATK_Direction.Top, false);
        Assert.Equal(2615f, undead.CurrentHP);
        undead.RecievedDame(10);
        Assert.Equal(2615f, undead.CurrentHP);
        // Piercing ignores DEF, so 100 from below takes the full 100. Piercing still does nothing
        // against the guarded side.
        undead.RecievedDame(100, ATK_Direction.Bottom, true);
        Assert.Equal(2515f, undead.CurrentHP);
        undead.RecievedDame(100, ATK_Direction.Top, true);
        Assert.Equal(2515f, undead.CurrentHP);

        var fx = new GameObject("Fx").AddComponent<DisposableEffect>();
        // A delayed effect does nothing at 0.4 s and deals 115 − 15 = 100 by 0.6 s. It then
        // destroys itself, which Unity's == reports as null.
        fx.StartEffect(0.5f, undead.gameObject, new DameData { dame = 115, dir = ATK_Direction.Back });
        Play.Run("wait 0.4");
        Assert.Equal(2515f, undead.CurrentHP);
        Play.Run("wait 0.2");
        Assert.Equal(2415f, undead.CurrentHP);
        Assert.True(fx == null);
        // With zero delay and piercing, 2415 damage applies at once and leaves 0.
        new GameObject("Fx").AddComponent<DisposableEffect>().StartEffect(0, undead.gameObject, new DameData { dame = 2415, isTransArmor = true });
        Assert.Equal(0f, undead.CurrentHP);

        undead.Init(Gc, AvConfigManager.configUndeads.GetItem(2), AvConfigManager.configUndeadsPosition.GetItem(2), CharObjectType.Undead);
        // Even with DEF raised to 19 and the aura applied, every configured plant's normal attack
        // must still lower HP through the guarded Top side.
        Scenes.Set(undead, "Defense", 19f);
        undead.ApplyBuffs(EBuff.Aura);
        for (int id = 0; id < AvConfigManager.configPlants.count; id++)
        {
            var attack = AvConfigManager.configPlantNormalATK.GetItem(AvConfigManager.configPlants.GetItem(id).Normal_ATK_ID);
            float hp = undead.CurrentHP;
            undead.RecievedDame(attack.Dame, ATK_Direction.Top, attack.TransArmor);
            Assert.True(undead.CurrentHP < hp, "plant " + id);
        }
    }

    [Fact]
    public void AKilledUndeadStopsAtOnceAndTheKillRollKillsTheUndeadThatRolledIt()
    {
        Start(1, 6);
        Play.Run("button GameplayScreen.OnbtnSummonClicked");
        var plant = Plants()[0];
        var undead = Enumerable.Range(0, 3).Select(i => Object.Instantiate(Resources.Load<GameObject>("Undead/2")).GetComponent<Undead>()).ToList();
        foreach (var u in undead)
        {
            u.Init(Gc, AvConfigManager.configUndeads.GetItem(2), AvConfigManager.configUndeadsPosition.GetItem(2), CharObjectType.Undead);
            u.transform.position = plant.transform.position + new Vector3(2, 0);
            // The first undead starts at 2000 HP and the others at 2500, so survivors can be told
            // apart by their remaining HP.
            u.CurrentHP = undead.IndexOf(u) == 0 ? 2000 : 2500;
        }
        ((List<Undead>)Field(Gc, "currentActiveUndeads")).AddRange(undead);
        // Picks a seed whose first roll is above 10 and whose second is 10 or below: undead 0
        // survives and undead 1 is killed. The third roll is left to chance.
        int seed = Enumerable.Range(0, 1000).First(s => { Random.InitState(s); return Random.Range(0, 100) > 10 && Random.Range(0, 100) <= 10; });
        Random.InitState(seed);
        bool[] killed = undead.Select(u => Random.Range(0, 100) <= 10).ToArray();
        var handler = plant.GetComponentInChildren<PlantEffectHandler>();
        Scenes.Set(handler, "canActivateSkill", true);
        handler.DoSkillAttack((int)PlantSkillType.BeBeEmTrongLangTham, new List<Undead>(undead), 0);
        // Reseeding after DoSkillAttack and before the wait means the rolls made while time runs
        // see the same sequence that produced killed.
        Random.InitState(seed);
        Play.Run("wait 2.2");
        Assert.Equal(killed, undead.Select(u => !u.gameObject.activeSelf));
        // Survivors take 385 damage: 2000 becomes 1615 and 2500 becomes 2115.
        Assert.All(undead.Where(u => u.gameObject.activeSelf), u => Assert.Equal(undead.IndexOf(u) == 0 ? 1615 : 2115, u.CurrentHP));

        Play.Run("wait 12");
        var walker = Gc.CurrentActiveUndeads.First(u => u.CurrentStatus == ECharStatus.Moving && u.GetID != 2);
        // A lethal hit stops a walking undead in place. It stays active for 0.9 s and is gone by
        // 1.1 s.
        walker.RecievedDame(1e6f);
        float x = walker.transform.position.x;
        Play.Run("wait 0.9");
        Assert.Equal(x, walker.transform.position.x);
        Assert.True(walker.gameObject.activeSelf);
        Play.Run("wait 0.2");
        Assert.False(walker.gameObject.activeSelf);
    }

    [Fact]
    public void AFrozenBirdThawsOnTimeThroughALevelUpAndAPushOnItEnds()
    {
        Start(2, 5);
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "wait 16");
        var bird = Gc.CurrentActiveUndeads.Single(u => u.GetID == 4);
        // After 16 s, undead 4 is locked and counted as Ground.
        Assert.Equal((ECharStatus.Lock, UnDeadType.Ground), (bird.CurrentStatus, bird.GetUndeadType()));
        // The push, the upgrade and the lock on the plant must not delay the thaw. Ten seconds
        // later the undead moves as Air and is no longer being pushed.
        bird.MoveToPositionByExternalForce(bird.GetPos() + new Vector3(7.76f, 0f), 12f);
        var plant = Plants()[0];
        Play.Run(DoubleTap(At(Slot(plant))));
        Assert.EndsWith("2", plant.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        plant.UpdateCharStatus(ECharStatus.Lock);
        Play.Run("wait 10");
        Assert.Equal((ECharStatus.Moving, UnDeadType.Air), (bird.CurrentStatus, bird.GetUndeadType()));
        Assert.False(bird.IsMovingByExternalForce());
    }

    [Fact]
    public void SwapChargesTheMoveCostAndALockStaysWithItsTileUntilDispelledOrTheNextWave()
    {
        Start(1);
        Play.Run("button GameplayScreen.OnbtnSummonClicked");
        Scenes.Set(Gc, "currEnergy", 100);
        Random.InitState(2);
        Gc.LockTiles(100);
        // With seed 2, LockTiles(100) gives at least one marked empty tile and one unmarked empty
        // tile.
        int locked = Enumerable.Range(0, 8).First(i => Scenes.PlantSlots.preLocksRenderers[i].activeSelf && Gc.DicPlants[i] == null);
        int free = Enumerable.Range(0, 8).First(i => !Scenes.PlantSlots.preLocksRenderers[i].activeSelf && Gc.DicPlants[i] == null);
        var plant = Plants()[0];
        Assert.Equal(ECharStatus.Idle, plant.CurrentStatus);

        Gc.SwapPlants(Slot(plant), locked);
        Assert.Equal(ECharStatus.Lock, plant.CurrentStatus);
        // Each move costs 5: 100 becomes 95, then 85 after two more moves. A plant is Locked only
        // while it stands on a marked tile, and the mark stays with the tile.
        Assert.Equal("95", Read("txtEnergy"));
        Gc.SwapPlants(locked, free);
        Assert.Equal(ECharStatus.Idle, plant.CurrentStatus);
        Assert.True(Scenes.PlantSlots.preLocksRenderers[locked].activeSelf);
        Gc.SwapPlants(free, locked);
        Assert.Equal(ECharStatus.Lock, plant.CurrentStatus);
        Assert.Equal("85", Read("txtEnergy"));

        Play.Run("wait 9.5");
        // During the wave the marked tile becomes a real lock.
        Assert.True(Scenes.PlantSlots.locksRenderers[locked].activeSelf);
        KillWave();
        // Clearing the wave removes every mark and unlocks the plant, so moving it back onto that
        // tile leaves it Idle.
        Assert.Equal(0, PreLocks());
        Assert.Equal(ECharStatus.Idle, plant.CurrentStatus);
        Gc.SwapPlants(locked, free);
        Gc.SwapPlants(free, locked);
        Assert.Equal(ECharStatus.Idle, plant.CurrentStatus);

        Random.InitState(2);
        // The same seed marks the same tiles, so the plant standing on the marked tile is locked
        // at once.
        Gc.LockTiles(100);
        Assert.Equal(ECharStatus.Lock, plant.CurrentStatus);
        int energy = int.Parse(Read("txtEnergy"));
        // A double tap on the locked plant dispels the lock for 10 energy and clears the mark.
        Play.Run(DoubleTap(At(locked)));
        Assert.Equal(ECharStatus.Idle, plant.CurrentStatus);
        Assert.False(Scenes.PlantSlots.preLocksRenderers[locked].activeSelf);
        Assert.Equal((energy - 10).ToString(), Read("txtEnergy"));
        Gc.SwapPlants(locked, free);
        Gc.SwapPlants(free, locked);
        Assert.Equal(ECharStatus.Idle, plant.CurrentStatus);
    }

    [Fact]
    public void ActionsShortOfEnergyAreRefusedWithATooltipAndChangeNothing()
    {
        Start(1);
        Play.Run("button GameplayScreen.OnbtnSummonClicked", "button GameplayScreen.OnbtnSummonClicked");
        // Reseeds until at least one plant ends up locked.
        for (int seed = 0; Plants().All(p => p.CurrentStatus != ECharStatus.Lock); seed++)
        {
            Random.InitState(seed);
            Gc.LockTiles(100);
        }
        var locked = Plants().First(p => p.CurrentStatus == ECharStatus.Lock);
        var idle = Plants().First(p => p.CurrentStatus != ECharStatus.Lock);
        // Four energy is below 5, the cheapest cost used in these tests.
        Scenes.Set(Gc, "currEnergy", 4);
        var refused = new List<Action>
        {
            () => Play.Run(DoubleTap(At(Slot(locked)))),
            () => Gc.SummonPlant(),
            () => Gc.SwapPlants(Slot(idle), EmptySlot()),
            () => Play.Run(DoubleTap(At(Slot(idle)))),
            () => Play.Run(DoubleTap("-11 -3")),
        };
        // A fingerprint of every slot (ID, status and level label) plus the tree's HP and level.
        // It must be unchanged after all refusals.
        Func<string> state = () => string.Join(",", Gc.DicPlants.Select(kv => kv.Value == null ? "-" : kv.Value.GetID + " " + kv.Value.CurrentStatus
            + kv.Value.GetComponentInChildren<TMPro.TextMeshProUGUI>().text)) + Gc.CurrentMotherTree.CurrentHP + Read("txtMothertreeLv");
        string before = state();
        foreach (var action in refused)
        {
            // Waiting lets the previous tooltip expire, so each refusal has to show a new one.
            Play.Run("wait 2.1");
            Assert.Null(Read("txtTooltip"));
            action();
            Assert.Equal("Not enough Energy", Read("txtTooltip"));
        }
        Assert.Equal(before, state());
        Assert.Equal(4, (int)Field(Gc, "currEnergy"));
    }

    [Fact]
    public void AWaveThatAddsAnUndeadRevivesTheOthersWithTheirOwnStartAndStopRows()
    {
        Play.Start(SceneName.Gameplay, 1);
        Play.Run("wait 14");
        // Clears waves until one brings at least six undead.
        while (Gc.CurrentActiveUndeads.Count < 6)
        {
            KillWave();
            Play.Run("wait 12");
        }
        // Each undead's position data must carry its own ID.
        Assert.All(Gc.CurrentActiveUndeads, u => Assert.Equal(u.GetID, ((ConfigUndeadsPositionItem_Parse)Field(u, "mPositionData")).ID));
    }
}
