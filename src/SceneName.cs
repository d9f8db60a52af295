/// <summary>
/// Holds the six scene names as string constants, so callers can use a field instead of a literal
/// string.
/// </summary>
public class SceneName
{
    public const string Login = "scene_login";
    public const string Home = "scene_home";
    public const string Gameplay = "scene_gameplay";
    public const string Result = "scene_result";
    public const string Inventory_Mother = "scene_inventory_mothertrees";
    public const string Inventory_Plants = "scene_inventory_plants"; 
}
