/*
 * A persistent UI host. Each dialog is a prefab loaded from "Dialogs/" plus its DialogName member
 * name, for example "Dialogs/UIMessageBox". The dialog is instantiated under this object on first
 * show, cached by name, and afterwards reused by toggling it active. A tooltip text can be shown
 * with an optional auto-hide.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public enum DialogName
{
    UIMessageBox,
    UISettingDlg,
    UIResultDlg,
    UIUpdateNicknameDialog
}

public class UIManager : SingletonMonoAwake<UIManager>
{
    [SerializeField] private TextMeshProUGUI txtTooltip;

    private Dictionary<DialogName, GUIBaseDialogHandler> _dicDialogs = new Dictionary<DialogName, GUIBaseDialogHandler>();

    public void ShowDialog(DialogName dialogName, object parameter)
    {
        GUIBaseDialogHandler dialog;
        // A cached dialog that was destroyed compares equal to null, so it is created again and
        // OnInit runs again.
        if (!_dicDialogs.TryGetValue(dialogName, out dialog) || dialog == null)
        {
            dialog = Instantiate(GameObjectUtils.LoadPrefab("Dialogs/" + dialogName), transform).GetComponent<GUIBaseDialogHandler>();
            dialog.OnInit();
            _dicDialogs[dialogName] = dialog;
        }
        // OnBeginShow runs on every show, after activation, so the handler is already active when
        // it fills itself.
        dialog.gameObject.SetActive(true);
        dialog.OnBeginShow(parameter);
    }

    public void HideDialog(DialogName dialogName, object parameter = null)
    {
        GUIBaseDialogHandler dialog;
        // Hiding a dialog that was never shown does nothing.
        if (_dicDialogs.TryGetValue(dialogName, out dialog) && dialog != null)
        {
            dialog.gameObject.SetActive(false);
        }
    }

    public void ShowTooltip(string text, bool isAutoHide)
    {
        txtTooltip.text = text;
        txtTooltip.gameObject.SetActive(true);
        // A new tooltip cancels any pending auto-hide so an older timer cannot hide it early.
        // Without auto-hide it stays until a later call with auto-hide hides it after 2 seconds.
        CancelInvoke("HideTooltip");
        if (isAutoHide)
        {
            Invoke("HideTooltip", 2f);
        }
    }

    private void HideTooltip()
    {
        txtTooltip.gameObject.SetActive(false);
    }

    public bool IsPointerOverUIObject()
    {
        // False when there is no EventSystem; otherwise whether the default (mouse) pointer is
        // over a UI object.
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
