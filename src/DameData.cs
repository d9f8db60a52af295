/// <summary>
/// Bundles a damage amount with its attack direction and an isTransArmor flag.
/// </summary>
public class DameData
{
	public float dame;
	public ATK_Direction dir;
	public bool isTransArmor;
}
