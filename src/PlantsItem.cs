/*
 * Inventory entry for one plant. It shows selection and equipped state and lets an unequipped
 * plant be dragged out of its scroll list. The owning screen and data arrive through Init. Clicks
 * toggle selection and report it to the screen. A vertical drag creates a semi-transparent,
 * enlarged copy of the item's first child, moves it with the pointer, and hands it to the screen
 * when the button is released.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlantItemData
{
    public int ID;
    public bool isSelected;
    public bool isEquip;
}
public class PlantItem : ItemBase
{
    private PlantItemData mData;
    private InventoryPlantsScreen mParent;
    private Image selecteImg;
    private void Start()
    {
       // The search includes inactive children, so the highlight can be found even while hidden;
       // it starts switched off.
       selecteImg = GetComponentInChildren<FadeInOutImg>(true).GetComponent<Image>();
        selecteImg.gameObject.SetActive(false);
    }

    public override void Init( object parent,object data)
    {
        base.Init(parent,data);
        mData = (PlantItemData) data;
        mParent = (InventoryPlantsScreen) parent;
        SetupEquip(mData.isEquip);
    }

    public void SetupEquip(bool isEquip)
    {
        if (isEquip)
        {
            // The equipped marker is the child named "Image", and the data's isEquip flag is kept
            // in step with it.
            transform.Find("Image").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Image").gameObject.SetActive(false);
        }
        mData.isEquip = isEquip;
        Debug.Log("SetupEquip: " + mData.ID + " $ " + mData.isEquip);
    }

     public void Select(bool isSelected)
    {
        mData.isSelected = isSelected;
        if (mData.isSelected)
        {
            selecteImg.gameObject.SetActive(true);
        }
         else
        {
             selecteImg.gameObject.SetActive(false);

        }
    }
    
    public override void OnDrag(Vector3 pos)
    {
        base.OnDrag(pos);
        // The clone follows the pointer in screen space; the screen receives the matching world
        // point.
        dragItem.position = pos;
        mParent.OnItemDrag(Camera.main.ScreenToWorldPoint(dragItem.position));
    }

    public override void OnBeginDragVertical(Vector3 pos)
    {
        base.OnBeginDragVertical(pos);
        // Equipped plants cannot be dragged, so dragItem stays null and no OnDrag or end-drag
        // handoff happens.
        if (mData.isEquip)
        {
            return;
        }
        // Horizontal scrolling is switched off so the list does not scroll while the item is being
        // dragged.
        GetComponentInParent<ScrollRect>().horizontal = false;
        // The copy is placed four levels up so it is drawn outside the scroll list.
        dragItem = Instantiate(transform.GetChild(0), this.transform.parent.parent.parent.parent);
        dragItem.localScale = new Vector3(1.8f,1.8f,1.8f);
        dragItem.position = pos;
        var skeleton = dragItem.GetComponent<SkeletonGraphic>();
        var color = skeleton.color;
        color.a = 0.7f;
        skeleton.color = color;
    }

    public override void OnEndDrag(Vector3 pos)
    {
        if (dragItem == null)
        {
            return;
        }
        // The screen takes over the clone and decides, from the plant ID, what the drop means.
        mParent.OnItemEndDrag(mData.ID,dragItem.gameObject);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // A click toggles selection, so a second click deselects, and the screen gets the updated
        // data.
        mData.isSelected = !mData.isSelected;
        mParent.OnPlantSelected(mData);
        if (mData.isSelected)
        {
            selecteImg.gameObject.SetActive(true);
        }
        else
        {
            selecteImg.gameObject.SetActive(false);
        }
    }
}
