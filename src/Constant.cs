/// <summary>
/// Holds shared constants: folder prefixes for plant, mother tree and undead resources, with
/// inventory and home variants; layer values for the background, two plant rows, the mother tree,
/// undead running from 9 down to 0, effects at -1 and 10 on either side of that span, and damage;
/// and keys for music and sound settings.
/// </summary>
public class Constant
{
    public const string PATH_PLANT = "Plants/";
    public const string PATH_MOTHERTREE = "MotherTree/";
    public const string PATH_UNDEAD = "Undead/";
    public const string PATH_INVENTORY_PLANT = "Inventory/Plants/";
    public const string PATH_INVENTORY_MOTHERTREE = "Inventory/MotherTrees/";
    public const string PATH_HOME_MOTHERTREE = "MotherTree_Home/";

    public const int LAYER_BG = 15;

    public const float LAYER_PLANTS_ROW1 = 13f;
    public const float LAYER_PLANTS_ROW2 = 12.5f;
    public const int LAYER_PLANTS_LAYOUT = 12;

    public const int LAYER_MOTHERTREE = 10;

    public const int LAYER_UNDEAD_FROM = 9;
    public const int LAYER_UNDEAD_TO = 0;

    public const int LAYER_EFFECT_ABOVE_UNDEAD = -1;

    public const int LAYER_EFFECT_BELOW_UNDEAD = 10;

    public const int LAYER_DAME = -9;

    public const string MusicKey = "MusicKey";
    public const string SoundKey = "SoundKey";
}
