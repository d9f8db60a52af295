/*
 * Fills the plant info panel from the plant's config and the three configs it references by id:
 * normal attack, skill and aura. Each of those three is shown by its English description.
 */
using TMPro;
using UnityEngine;

public class PlantPanelInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtName;
    [SerializeField] private TextMeshProUGUI txtElement;
    [SerializeField] private TextMeshProUGUI txtAttack;
    [SerializeField] private TextMeshProUGUI txtSkill;
    [SerializeField] private TextMeshProUGUI txtAura;

    public void ShowInfo(int plantID)
    {
        ConfigPlantItem_Parse plant = AvConfigManager.configPlants.GetItem(plantID);
        // An unknown plant id returns before any text is touched, so the panel keeps what it
        // showed last.
        if (plant == null)
        {
            return;
        }
        // Each lookup is independent. A missing attack, skill or aura config blanks only its own
        // text and does not stop the others.
        ConfigPlant_Normal_ATKItem_Parse attack = AvConfigManager.configPlantNormalATK.GetItem(plant.Normal_ATK_ID);
        ConfigPlant_Skill_DefineItem skill = AvConfigManager.configPlant_Skill_Define.GetItem(plant.Skill_ID);
        ConfigPlant_Aura_DefineItem aura = AvConfigManager.configPlant_Aura_Define.GetItem(plant.Aura_ID);
        txtName.text = plant.Name;
        txtElement.text = plant.Unit_P.ToString();
        txtAttack.text = attack != null ? attack.Description_Eng : "";
        txtSkill.text = skill != null ? skill.Description_Eng : "";
        txtAura.text = aura != null ? aura.Description_Eng : "";
    }
}
