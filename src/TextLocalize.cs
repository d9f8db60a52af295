/*
 * Keeps a TextMeshProUGUI label set to the localized string for textKey. The text is set at Start
 * if localization is ready, and again on each language change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextLocalize : MonoBehaviour
{
    [SerializeField]
    string textKey = "";

    TextMeshProUGUI text;
    #region MonoBehaviour Methods
    void Awake()
    {
        this.text = GetComponent<TextMeshProUGUI>();
    }

    void Start()
    {
        if (AvLocalizationManager.isInited)
        {
            ChangeLanguage();
        }
        // Subscribes after the initial set so later language changes update the label.
        DelegateCallback.onChangeLanguage += new DelegateCallback.OnChangeLanguage(ChangeLanguage);
    }

    void OnDestroy()
    {
        // A new delegate for the same instance method compares equal, so this removes the one
        // added in Start.
        DelegateCallback.onChangeLanguage -= new DelegateCallback.OnChangeLanguage(ChangeLanguage);
    }
    #endregion

    void ChangeLanguage()
    {
        // An empty key leaves the label's authored text unchanged.
        if (!string.IsNullOrEmpty(textKey))
        {
            text.text = AvLocalizationManager.GetString(textKey);
        }
    }
}
