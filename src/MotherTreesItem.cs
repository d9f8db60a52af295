/*
 * Inventory entry for one mother tree. Init stores the owning screen and the item data. A click
 * marks the data selected and reports its ID to the screen, and SetupEquip shows or hides the
 * equipped marker.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MotherTreeItemData
{
    public int ID;
    public bool isSelected;
}
public class MotherTreeItem : ItemBase
{
    private MotherTreeItemData mData;
    [SerializeField]
    private GameObject equipImg;
    private InventoryMotherTreesScreen mParent;
    public override void Init(object parent, object data)
    {
        base.Init(parent, data);
        // Init must run before any click, because OnPointerClick relies on both casts succeeding.
        mParent = (InventoryMotherTreesScreen) parent;
        mData = (MotherTreeItemData) data;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        mData.isSelected = true;
        mParent.OnbtnClicked(mData.ID);
    }

    public void SetupEquip(bool isEquip)
    {
        if (isEquip)
        {
            equipImg.SetActive(true);
        }
        else
        {
            equipImg.SetActive(false);
        }
    }
}
