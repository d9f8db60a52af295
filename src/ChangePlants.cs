/*
 * Lets the player rearrange plants on the map by mouse and open a plant with a long press. While
 * editing is allowed, pressing on a slot and then moving the cursor more than 5 pixels spawns a
 * translucent copy of that slot's plant that follows the cursor and highlights the slot beneath;
 * releasing asks MapManager to swap the two slots' plants. Separately, holding the button 0.75
 * seconds reports the slot under the cursor to MapManager. Slot hits are rectangles 1.93 units
 * either side in x and 1.85 in y around each slot's position.
 */
using UnityEngine;
using Spine.Unity;

public class ChangePlants : MonoBehaviour
{
    [SerializeField]
    private float timeHoldDrag = 0.5f;
    [SerializeField]
    private Camera mCam;
    [SerializeField]
    private SlotLayout slotLayout;

    bool isCanEditMap;
    Transform dragingObj;
    int currSlotID = -1;
    bool _isMouseDown = false;
    bool isDragging = false;
    float timeHold = 0;
    Vector3 mouseStartPos = Vector2.zero;

    bool _isStartLongClick = false;
    float _timeLongClick = 0;

    MapManager mapManager;
    void Start()
    {
        // Fetched from this same GameObject; every drag, swap and long press goes through it.
        mapManager = GetComponent<MapManager>();
        isCanEditMap = true;
    }

    public bool IsEditMap
    {
        get
        {
            return isCanEditMap;
        }
        set
        {
            isCanEditMap = value;
        }
    }

    void OnBeginDrag(Vector3 pos)
    {
        // The prefab path is the pressed slot's plant name appended to Constant.PATH_PLANT, so
        // currSlotID must still hold the slot found on mouse down.
        GameObject insObj = Instantiate(GameObjectUtils.LoadPrefab(Constant.PATH_PLANT + mapManager.GetMapInfoData.listPlants[currSlotID]));
        insObj.transform.position = new Vector3(pos.x, pos.y, -1);
        insObj.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        SkeletonAnimation skeleton = insObj.GetComponent<SkeletonAnimation>();
        Color c = skeleton.Skeleton.GetColor();
        // Alpha 0.7 on the Spine skeleton shows the copy as a ghost; the prefab must carry a
        // SkeletonAnimation for this to work.
        c.a = 0.7f;
        skeleton.Skeleton.SetColor(c);
        dragingObj = insObj.transform;
    }
    void OnDrag(Vector3 pos)
    {
        if (dragingObj != null)
        {
            dragingObj.position = new Vector3(pos.x, pos.y, -1);
            // Each frame every slot's highlight is switched on if the cursor is inside its
            // rectangle and off otherwise; includeInactive lets GetComponentInChildren find a
            // hidden highlight.
            for (int i = 0; i < slotLayout.slots.Count; i++)
            {
                if (pos.x < slotLayout.slots[i].position.x + 1.93f && pos.x > slotLayout.slots[i].position.x - 1.93f && pos.y < slotLayout.slots[i].position.y + 1.85f && pos.y > slotLayout.slots[i].position.y - 1.85f)
                {
                    slotLayout.slots[i].GetComponentInChildren<SpriteRenderer>(true).gameObject.SetActive(true);
                }
                else
                {
                    slotLayout.slots[i].GetComponentInChildren<SpriteRenderer>(true).gameObject.SetActive(false);
                }
            }
        }
    }
    void OnEndDrag(Vector3 pos)
    {
        if (dragingObj != null)
        {
            // The drop target is the lowest-index slot whose highlight is on; if none is lit, no
            // swap happens but the dragged copy is still destroyed.
            for (int i = 0; i < slotLayout.slots.Count; i++)
            {
                if (slotLayout.slots[i].GetComponentInChildren<SpriteRenderer>(true).gameObject.activeSelf)
                {
                    slotLayout.slots[i].GetComponentInChildren<SpriteRenderer>(true).gameObject.SetActive(false);
                    Swap(i);
                    break;
                }

            }
            Destroy(dragingObj.gameObject);
        }
    }

    void Swap(int newSlotID)
    {
        // A release with no slot recorded from the press does nothing.
        if (currSlotID < 0)
        {
            return;
        }
        mapManager.SwapPlants(currSlotID, newSlotID);
    }

    void Update()
    {
        if (isCanEditMap)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Each press re-runs the hit test; a press outside every slot leaves currSlotID at
                // -1 and starts no drag.
                currSlotID = -1;
                Vector3 pos = mCam.ScreenToWorldPoint(Input.mousePosition);
                currSlotID = FindSlotIDAtPos(pos);
                if (currSlotID >= 0)
                {
                    _isMouseDown = true;
                    mouseStartPos = Input.mousePosition;
                }
            }
            if (_isMouseDown && !isDragging)
            {
                timeHold += Time.deltaTime;
                // mouseStartPos and Input.mousePosition are screen coordinates, so 5 is in pixels;
                // a press held still never starts a drag and is left to the long-press check
                // below.
                if (timeHold > 0.05f && Vector3.Distance(mouseStartPos, Input.mousePosition) > 5)
                {
                    _isMouseDown = false;
                    timeHold = 0;
                    isDragging = true;
                    OnBeginDrag(mCam.ScreenToWorldPoint(Input.mousePosition));
                }

            }
            if (isDragging)
            {
                OnDrag(mCam.ScreenToWorldPoint(Input.mousePosition));
            }
            if (Input.GetMouseButtonUp(0))
            {
                _isMouseDown = false;
                timeHold = 0;
                if (isDragging)
                {
                    isDragging = false;
                    OnEndDrag(mCam.ScreenToWorldPoint(Input.mousePosition));
                }
            }
        }


        // The long press is suspended while a drag is in progress; on the release frame isDragging
        // has already been cleared above, so the reset below still runs.
        if (isDragging)
        {
            return;
        }

        // This timer starts on any press, inside a slot or not, and runs whether or not editing is
        // enabled.
        if (Input.GetMouseButtonDown(0))
        {
            _isStartLongClick = true;
            _timeLongClick = 0;
        }
        if (_isStartLongClick)
        {
            _timeLongClick += Time.deltaTime;
            // After 0.75 seconds the slot under the current cursor, not the pressed one, is
            // reported, and the timer stops until the next press.
            if (_timeLongClick >= 0.75f)
            {
                Vector3 pos = mCam.ScreenToWorldPoint(Input.mousePosition);
                int slotId = FindSlotIDAtPos(pos);
                if (slotId >= 0)
                {
                    mapManager.OnPlantLongClicked(slotId);
                }
                _isStartLongClick = false;
                _timeLongClick = 0f;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            _isStartLongClick = false;
            _timeLongClick = 0f;
        }
    }
    int FindSlotIDAtPos(Vector3 pos)
    {
        int slotId = -1;
        for (int i = 0; i < slotLayout.slots.Count; i++)
        {
            // Overlapping rectangles resolve to the highest matching index because later matches
            // overwrite slotId; -1 means no slot was hit.
            if (pos.x < slotLayout.slots[i].position.x + 1.93f && pos.x > slotLayout.slots[i].position.x - 1.93f && pos.y < slotLayout.slots[i].position.y + 1.85f && pos.y > slotLayout.slots[i].position.y - 1.85f)
            {
                slotId = i;
            }
        }
        return slotId;
    }
}
