/*
 * A settings dialog with music and sound toggles stored as PlayerPrefs ints, 1 for on and 0 for
 * off. A key that is not set counts as on. Each button flips its stored value, then refreshes both
 * labels.
 */
using TMPro;
using UnityEngine;

public class UISettingDlg : GUIBaseDialogHandler
{
    [SerializeField] private TextMeshProUGUI txtMusic;
    [SerializeField] private TextMeshProUGUI txtSound;

    public override void OnBeginShow(object parameter)
    {
        base.OnBeginShow(parameter);
        UpdateTexts();
    }

    public void OnbtnMusicClicked()
    {
        // IsOn reads the value before it is written, so on becomes 0 and off becomes 1.
        PlayerPrefs.SetInt(Constant.MusicKey, IsOn(Constant.MusicKey) ? 0 : 1);
        UpdateTexts();
    }

    public void OnbtnSoundClicked()
    {
        PlayerPrefs.SetInt(Constant.SoundKey, IsOn(Constant.SoundKey) ? 0 : 1);
        UpdateTexts();
    }

    public void OnbtnCloseClicked()
    {
        SingletonMonoAwake<UIManager>.Instance.HideDialog(DialogName.UISettingDlg);
    }

    private void UpdateTexts()
    {
        txtMusic.text = IsOn(Constant.MusicKey) ? "On" : "Off";
        txtSound.text = IsOn(Constant.SoundKey) ? "On" : "Off";
    }

    private static bool IsOn(string key)
    {
        // The default of 1 makes an unset key on; any stored value other than 1 reads as off.
        return PlayerPrefs.GetInt(key, 1) == 1;
    }
}
