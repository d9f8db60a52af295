/*
 * Holds a message box's settings: its text, close-button visibility, OK label, whether a
 * background click closes it, and the OK and close callbacks.
 */
using System;
using UnityEngine;

public class MessageBoxData
{
    public string mContent = "";
    public bool mIsShowBtnClose = true;
    public bool isShowButtonCancel;
    public bool clickBackgroundToClose = true;
    public string mBtnOkText = "OK";
    public string textCancel = "Cancel";

    /// <summary>
    /// No constructor here sets this flag, so callers must assign it directly.
    /// </summary>
    public bool isUseTwoButtonLayout;
    public Action onOkClick;
    public Action onCloseClick;

    /// <summary>
    /// Callbacks default to null, and content is stored as given, so a null argument replaces the
    /// empty-string default.
    /// </summary>
    public MessageBoxData(string content, Action _onOkClick = null, Action _onCloseClick = null)
    {
        this.mContent = content;
        this.onOkClick = _onOkClick;
        this.onCloseClick = _onCloseClick;
    }

    /// <summary>
    /// Each longer constructor first runs the shorter one and then overrides one more default, so
    /// any field not passed keeps its initializer value.
    /// </summary>
    public MessageBoxData(string content, bool isShowBtnClose, Action _onOkClick = null, Action _onCloseClick = null) :
        this(content, _onOkClick, _onCloseClick)
    {
        mIsShowBtnClose = isShowBtnClose;
    }

    public MessageBoxData(string content, bool isShowBtnClose, string _mBtnOkText, Action _onOkClick = null,
        Action _onCloseClick = null) : this(content, isShowBtnClose, _onOkClick, _onCloseClick)
    {
        mBtnOkText = _mBtnOkText;
    }

    public MessageBoxData(string content, bool isShowBtnClose, bool canClickBackgroundToClose, string _mBtnOkText,
        Action _onOkClick = null, Action _onCloseClick = null) : this(content, isShowBtnClose, _mBtnOkText, _onOkClick,
        _onCloseClick)
    {
        clickBackgroundToClose = canClickBackgroundToClose;
    }
}
