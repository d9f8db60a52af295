/*
 * Turns mouse input over a set of slots into plant actions on the GamePlayController of the same
 * GameObject. In edit mode, pressing a slot and then moving spawns a see-through copy of that
 * slot's plant that follows the pointer and lights the slot beneath it; releasing swaps the
 * pressed slot with the lit one. Outside a drag, the same button also feeds a double-click and a
 * long-press detector that report the slot under the pointer.
 */
using DG.Tweening;
using UnityEngine;

public class SwapPlants : MonoBehaviour
{
    /// <summary>
    /// Slot pressed in edit mode, or -1 if the press missed every slot; it stays the swap source
    /// until the next press.
    /// </summary>
    private int currSlotID = -1;

    [SerializeField] private bool isCanEditMap = false;
    private Transform dragingObj = null;
    public bool IsEditMap
    {
        get => this.isCanEditMap;
        set => this.isCanEditMap = value;
    }

    /// <summary>
    /// Set by a press on a slot until the drag starts or the button is released; timeHold measures
    /// that time.
    /// </summary>
    private bool _isMouseDown = false;
    private bool isDragging = false;
    private float timeHold = 0;

    private Vector3 mouseStartPos = Vector2.zero;

    // ====================================
    private int _countClick = 0;
    private float _timeDoubleClick = 0;
    private bool _isStartLongClick = false;
    private float _timeLongClick = 0;

    private GamePlayController gameController;
    [SerializeField] private Camera mCam;
    [SerializeField] private SlotLayout slotLayout;

    // Start is called before the first frame update
    void Start()
    {
        this.gameController = GetComponent<GamePlayController>();
    }

    // Create Ghost Object
    private void OnBeginDrag(Vector3 pos)
    {
        // With no plant in the pressed slot no ghost is made, so OnDrag and OnEndDrag do nothing
        // for this drag.
        if (this.gameController.Plants[currSlotID] == null)
            return;
        // Fake Instance. Position Z = -1f 
        var temp = Instantiate(GameObjectUtils.LoadPrefab(Constant.PATH_PLANT + gameController.Plants[currSlotID].GetID));
        temp.transform.position = new Vector3(pos.x, pos.y, -1f);
        temp.transform.localScale = new Vector3(1.5f, 1.5f, 1f); 

        // Change Alpha
        var spine = temp.GetComponent<Spine.Unity.SkeletonAnimation>();
        var color = spine.Skeleton.GetColor();
        color.a = 0.7f;
        spine.Skeleton.SetColor(color);

        dragingObj = temp.transform;
    }

    private void OnDrag(Vector3 pos)
    {
        if (dragingObj != null)
        {
            dragingObj.position = new Vector3(pos.x, pos.y, -1f);

            // Each slot's highlight is its first SpriteRenderer child, found even when inactive,
            // and is shown only while the pointer lies in that slot's box (±1.93 in x, ±1.85 in
            // y).
            for (int i = 0; i < slotLayout.slots.Count; i++)
            {
                if (pos.x < (slotLayout.slots[i].position.x + 1.93f) && pos.x > (slotLayout.slots[i].position.x - 1.93f) &&
                    pos.y < (slotLayout.slots[i].position.y + 1.85f) && pos.y > (slotLayout.slots[i].position.y - 1.85f))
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

    private void OnEndDrag(Vector3 pos)
    {
        if (dragingObj != null)
        {
            // The drop target is the first lit slot in list order; a release outside every box
            // only destroys the ghost.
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

    private void Swap(int newSlotID)
    {
        if (currSlotID < 0) return;
        gameController.SwapPlants(currSlotID, newSlotID);
    }

    // Update is called once per frame
    void Update()
    {
        if (isCanEditMap)
        {
            if (Input.GetMouseButtonDown(0))
            {
                currSlotID = -1;
                Vector3 mousePos = mCam.ScreenToWorldPoint(Input.mousePosition);
                currSlotID = FindSlotIDAtPos(mousePos);

                if (currSlotID >= 0)
                {
                    _isMouseDown = true;
                    mouseStartPos = Input.mousePosition;
                }
            }

            if (_isMouseDown && !isDragging)
            {
                timeHold += Time.deltaTime;
                // A drag needs both more than 0.05 seconds held and more than 5 screen pixels
                // moved, so a still press stays a click.
                if (timeHold > 0.05f && Vector3.Distance(mouseStartPos, Input.mousePosition) > 5f)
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
        else
        {
            // Leaving edit mode mid-drag removes the ghost and clears the drag state.
            if (dragingObj != null)
            {
                Destroy(dragingObj.gameObject);
                _isMouseDown = false;
                timeHold = 0;
                isDragging = false;
            }
        }

        // While a drag runs, the click timers below do not advance.
        if (isDragging)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (_countClick == 0)
                _timeDoubleClick = 0;
            _countClick++;

            _isStartLongClick = true;
            _timeLongClick = 0;
        }
        // Double Click
        if (_countClick > 0)
        {
            _timeDoubleClick += Time.deltaTime;
            // The window is 0.3 seconds from the first press: presses at 0.0 and 0.2 make a double
            // click, while at 0.0 and 0.4 the series restarts.
            if (_timeDoubleClick >= 0.3f)
            {
                _countClick = 0;
                _timeDoubleClick = 0;
            }
        }

        if (this._isStartLongClick)
        {
            _timeLongClick += Time.deltaTime;
            // After 0.75 seconds held, the slot under the pointer gets one long click; this local
            // currSlotID hides the field, so the drag source is untouched.
            if (_timeLongClick >= 0.75f)
            {
                Vector3 mousePos = mCam.ScreenToWorldPoint(Input.mousePosition);
                int currSlotID = FindSlotIDAtPos(mousePos);

                if (currSlotID >= 0)
                {
                    gameController.OnPlantLongClicked(currSlotID);
                }
                
                this._isStartLongClick = false;
                this._timeLongClick = 0;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // The double click fires on the release after the second press inside the window; the
            // timer above clears the count afterwards, and a third press is dropped on release.
            if (_countClick == 2)
            {
                if (_timeDoubleClick < 0.3f)
                {
                    Vector3 mousePos = mCam.ScreenToWorldPoint(Input.mousePosition);
                    int currSlotID = FindSlotIDAtPos(mousePos);

                    if (currSlotID >= 0)
                    {
                        gameController.OnPlantDoubleClicked(currSlotID);
                    }
                }
                else
                {
                    _countClick = 0;
                    _timeDoubleClick = 0;
                }
            }
            else if (_countClick > 2)
            {
                _countClick = 0;
                _timeDoubleClick = 0;
            }

            this._isStartLongClick = false;
            this._timeLongClick = 0;
        }
    }

    int FindSlotIDAtPos(Vector3 pos)
    {
        int _currSlotID = -1;
        // Keeps the last match, so where boxes overlap the highest index wins; points on an edge
        // or outside all boxes give -1.
        for (int i = 0; i < slotLayout.slots.Count; i++)
        {
            if (pos.x < (slotLayout.slots[i].position.x + 1.93f) && pos.x > (slotLayout.slots[i].position.x - 1.93f) &&
                pos.y < (slotLayout.slots[i].position.y + 1.85f) && pos.y > (slotLayout.slots[i].position.y - 1.85f))
            {
                _currSlotID = i;
            }
        }
        return _currSlotID;
    }
}
