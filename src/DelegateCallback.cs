/*
 * Shared static hook that code subscribes to for language-change notifications.
 */
using FileHelpers;
using UnityEngine;

public class DelegateCallback
{
    public delegate void OnChangeLanguage();
    public static OnChangeLanguage onChangeLanguage;
}
