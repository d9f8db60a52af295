/*
 * Fills a panel's texts with a mother tree's name, stats line, aura description and skill from
 * configMotherTrees. An unknown id returns early, so the previous texts stay.
 */
using TMPro;
using UnityEngine;

public class MotherTreePanelInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtName;
    [SerializeField] private TextMeshProUGUI txtStats;
    [SerializeField] private TextMeshProUGUI txtAura;
    [SerializeField] private TextMeshProUGUI txtSkill;

    public void ShowInfo(int id)
    {
        ConfigMotherTreeItem tree = AvConfigManager.configMotherTrees.GetItem(id);
        if (tree == null)
        {
            return;
        }
        txtName.text = tree.Name;
        // Builds one line, for example "HP 500  ATK 20  DEF 5  Range 3", with two spaces between
        // entries.
        txtStats.text = "HP " + tree.Hp + "  ATK " + tree.Dame + "  DEF " + tree.DEF + "  Range " + tree.Range;
        txtAura.text = tree.AuraDescription;
        txtSkill.text = tree.Skill;
    }
}
