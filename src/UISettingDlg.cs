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
        PlayerPrefs.SetInt(Constant.MusicKey, PlayerPrefs.GetInt(Constant.MusicKey, 1) == 1 ? 0 : 1);
        UpdateTexts();
    }

    public void OnbtnSoundClicked()
    {
        PlayerPrefs.SetInt(Constant.SoundKey, PlayerPrefs.GetInt(Constant.SoundKey, 1) == 1 ? 0 : 1);
        UpdateTexts();
    }

    public void OnbtnCloseClicked()
    {
        SingletonMonoAwake<UIManager>.Instance.HideDialog(DialogName.UISettingDlg);
    }

    private void UpdateTexts()
    {
        txtMusic.text = PlayerPrefs.GetInt(Constant.MusicKey, 1) == 1 ? "On" : "Off";
        txtSound.text = PlayerPrefs.GetInt(Constant.SoundKey, 1) == 1 ? "On" : "Off";
    }
}
