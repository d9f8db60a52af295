/*
 * A message box dialog. It shows the content, the OK text and an optional close button from the
 * MessageBoxData passed to UIManager.ShowDialog. Either button hides the dialog and then calls its
 * own callback, if one is set.
 */
using TMPro;
using UnityEngine;

public class UIMessageBox : GUIBaseDialogHandler
{
    [SerializeField] private TextMeshProUGUI txtContent;
    [SerializeField] private TextMeshProUGUI txtOk;
    [SerializeField] private GameObject btnClose;

    private MessageBoxData mData;

    public override void OnBeginShow(object parameter)
    {
        base.OnBeginShow(parameter);
        // The parameter must be a MessageBoxData; the cast fails for any other type.
        mData = (MessageBoxData) parameter;
        txtContent.text = mData.mContent;
        txtOk.text = mData.mBtnOkText;
        btnClose.SetActive(mData.mIsShowBtnClose);
    }

    public void OnbtnOkClicked()
    {
        // The dialog is hidden before the callback runs. A callback that shows another message box
        // therefore reuses this instance, and the new data replaces mData.
        SingletonMonoAwake<UIManager>.Instance.HideDialog(DialogName.UIMessageBox);
        if (mData.onOkClick != null)
        {
            mData.onOkClick();
        }
    }

    public void OnbtnCloseClicked()
    {
        SingletonMonoAwake<UIManager>.Instance.HideDialog(DialogName.UIMessageBox);
        if (mData.onCloseClick != null)
        {
            mData.onCloseClick();
        }
    }
}
