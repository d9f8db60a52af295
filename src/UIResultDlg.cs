/*
 * The end-of-game result dialog. It shows the waves completed, kills and tokens earned from a
 * ResultData parameter. Home hides the dialog and loads the Home scene.
 */
using TMPro;
using UnityEngine;

public class UIResultDlg : GUIBaseDialogHandler
{
    [SerializeField] private TextMeshProUGUI txtWave;
    [SerializeField] private TextMeshProUGUI txtKills;
    [SerializeField] private TextMeshProUGUI txtToken;

    public override void OnBeginShow(object parameter)
    {
        base.OnBeginShow(parameter);
        ResultData data = (ResultData) parameter;
        // Concatenating with "" turns each value into its string form.
        txtWave.text = "" + data.waveCompleted;
        txtKills.text = "" + data.undeadKills;
        txtToken.text = "" + data.tokenEarned;
    }

    public void OnbtnHomeClicked()
    {
        // The dialog lives under the persistent UIManager, so it must be hidden before the scene
        // change or it stays on screen in Home.
        SingletonMonoAwake<UIManager>.Instance.HideDialog(DialogName.UIResultDlg);
        SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Home, null);
    }
}
