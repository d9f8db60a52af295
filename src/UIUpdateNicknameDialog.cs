/*
 * Dialog with an input field whose submit handler rejects empty input.
 */
using TMPro;
using UnityEngine;

public class UIUpdateNicknameDialog : GUIBaseDialogHandler
{
    /// <summary>
    /// Assigned through the Inspector.
    /// </summary>
    [SerializeField] private TMP_InputField inputField;
    public override void OnInit()
    {
        base.OnInit();
    }

    public override void OnBeginShow(object parameter)
    {
        base.OnBeginShow(parameter);
    }

    public void OnbtnSubmitClicked()
    {
        // Empty input opens a message box with no close button, whose OK callback hides it, and
        // then returns; non-empty input does nothing further in this method.
        if (string.IsNullOrEmpty(inputField.text))
        {
            SingletonMonoAwake<UIManager>.Instance.ShowDialog(DialogName.UIMessageBox,
                new MessageBoxData("Ops! Pls enter your home name!", false,
                    "OK", () =>
                    {
                        SingletonMonoAwake<UIManager>.Instance.HideDialog(DialogName.UIMessageBox, null);
                    }, () => { }));
            return;
        }
    }
}
