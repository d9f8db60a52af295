public static class AvLocalizationManager
{
    public static bool isInited
    {
        get { return AvConfigManager.configString != null && AvConfigManager.configString.count > 0; }
    }

    public static string GetString(string key)
    {
        ConfigStringItem item = isInited ? AvConfigManager.configString.GetStringItem(key) : null;
        return item != null ? item.EN : key;
    }
}
