/*
 * Drives game scenes through the Play helper and checks audio, localized labels, camera framing
 * per screen shape, the nickname message box and the test harness fight. Tests advance time with
 * "wait" commands and read scene objects or the "screen" text dump. Audio is found by marking the
 * newest sound id before a scene loads and collecting clips created after it.
 */
using System.Collections.Generic;
using Hellmade.Sound;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MiscTests : LoggedTest
{
    /// <summary>
    /// Collects music or sound clips whose ids lie after mark and before the id a fresh PlaySound
    /// call returns; the loop assumes ids rise by one per call and skips ids with no clip.
    /// </summary>
    static List<Audio> AudiosSince(uint mark)
    {
        var audios = new List<Audio>();
        for (uint id = mark + 1, last = EazySoundManager.PlaySound(null, 0); id < last; id++)
        {
            var audio = EazySoundManager.GetMusicAudio(id) ?? EazySoundManager.GetSoundAudio(id);
            if (audio != null)
            {
                audios.Add(audio);
            }
        }
        return audios;
    }

    [Fact]
    public void MusicAndSoundsPlayWithTheirVolumesAndStartPausedOnceTurnedOff()
    {
        // Only clips created after this mark belong to the scene under test.
        uint mark = EazySoundManager.PlaySound(null, 0);
        Play.Start("scene_test");
        Play.Run("wait 4");
        var audios = AudiosSince(mark);
        // The first new clip should be the looping music at 0.5, with a playing sound at 0.2 among
        // the rest.
        Assert.True(audios[0].Loop && audios[0].IsPlaying);
        Assert.Equal(0.5f, audios[0].Volume);
        Assert.Contains(audios, a => a.Volume == 0.2f && a.IsPlaying);

        string shown = Play.Run("button GameplayScreen.OnbtnSettingClicked", "button UISettingDlg.OnbtnMusicClicked",
            "button UISettingDlg.OnbtnSoundClicked", "screen");
        Assert.Contains("txtMusic: Off", shown);
        Assert.Contains("txtSound: Off", shown);
        // With both toggles off the scene is reloaded; clips still get their volumes but none may
        // play.
        mark = EazySoundManager.PlaySound(null, 0);
        SceneManager.LoadScene("scene_test");
        Play.Run("wait 4");
        audios = AudiosSince(mark);
        Assert.Equal(0.5f, audios[0].Volume);
        Assert.Contains(audios, a => a.Volume == 0.2f);
        Assert.All(audios, a => Assert.False(a.IsPlaying));
    }

    [Fact]
    public void LabelsShowTheirKeysTextAndAnEmptyKeyKeepsTheOwnText()
    {
        Play.Start("scene_loading");
        Assert.Contains("btnMotherTrees: Mother Trees", Play.Run("wait 0.2", "screen"));
        // A label with no key must keep text written into it once a frame has passed.
        var label = new GameObject("label").AddComponent<TextLocalize>().GetComponent<TextMeshProUGUI>();
        label.text = "own";
        Play.Run("wait 0.1");
        Assert.Equal("own", label.text);
    }

    /// <summary>
    /// Rows cover 16:9, a wider 20:9 and 4:3; only the wide row moves the camera to -0.85 and sets
    /// the canvas height.
    /// </summary>
    [Theory]
    [InlineData(1920, 1080, 8.2f, -1f, 0f)]
    [InlineData(2400, 1080, 6.5f, -0.85f, 288f)]
    [InlineData(1024, 768, 11f, 1f, 0f)]
    public void CameraAndCanvasFollowTheAspectBands(int width, int height, float size, float cameraY, float canvasHeight)
    {
        Screen.SetResolution(width, height, false);
        try
        {
            Play.Start(SceneName.Inventory_Plants);
            Assert.Equal(size, Camera.main.orthographicSize);
            Assert.Equal(cameraY, Camera.main.transform.position.y);
            Assert.Equal(canvasHeight, ((RectTransform)Play.Find<UIRootHelper>().transform).sizeDelta.y);
        }
        finally
        {
            // Restored even on failure so later tests start at 1920x1080.
            Screen.SetResolution(1920, 1080, false);
        }
    }

    [Fact]
    public void EmptyNicknameOpensTheMessageBoxWhoseOkHidesIt()
    {
        Play.Start(SceneName.Home);
        SingletonMonoAwake<UIManager>.Instance.ShowDialog(DialogName.UIUpdateNicknameDialog, null);
        Assert.Contains("txtContent: Ops! Pls enter your home name!", Play.Run("button UIUpdateNicknameDialog.OnbtnSubmitClicked", "screen"));
        Play.Run("button UIMessageBox.OnbtnOkClicked");
        Assert.Null(Play.Find<UIMessageBox>());
    }

    [Fact]
    public void TestHarnessPlantsAttackUseSkillsAndKillItsUndeadAfterOneSecond()
    {
        Play.Start("scene_test");
        // A copy, because the harness list changes during the fight; the last assert checks it
        // ends holding exactly the copy's still-active undead.
        var undead = new List<Undead>(Play.Find<TempTesting>().testUndead);
        Play.Run("wait 0.9");
        Assert.All(undead, u => Assert.Equal(0f, u.CurrentHP));
        Play.Run("wait 0.3");
        Assert.NotNull(Play.Find<FireRing>());
        Play.Run("wait 8");
        Assert.Contains(undead, u => !u.gameObject.activeSelf);
        Assert.All(undead, u => Assert.True(!u.gameObject.activeSelf || u.CurrentHP < u.DefaultHP));
        Assert.Equal(undead.FindAll(u => u.gameObject.activeSelf), Play.Find<TempTesting>().testUndead);
    }
}
