/*
 * Holds version strings, store link prefixes and an app identifier.
 */
using UnityEngine;

public class GameConst
{

    public const string MAJOR_VERSION = "1.2";

    public const string MINOR_VERSION = "5179";

    public const string ITUNE_URL = "https://itunes.apple.com/vn/app/";
    public const string GOOGLEPLAY_URL = "https://play.google.com/store/apps";

    public const string APP_ID = "";

    /// <summary>
    /// Joined at compile time from a literal prefix and MINOR_VERSION.
    /// </summary>
    public const string FULL_VERSION = "1.2." + MINOR_VERSION;
}
