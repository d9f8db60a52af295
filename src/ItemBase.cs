/*
 * Turns pointer input on a UI item into click and drag callbacks for subclasses to override. A
 * pointer-down arms a hold timer. Each frame, Update checks whether the pointer has moved mostly
 * vertically; if so, it fires OnBeginDragVertical once, then calls OnDrag every frame while a
 * subclass has set dragItem. Releasing the left mouse button anywhere ends the hold and calls
 * OnEndDrag if a drag was running.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemBase : MonoBehaviour ,IPointerDownHandler, IPointerClickHandler
{
    private bool _isClick;
    private Vector3 mouseStartPos = Vector2.zero;
    private float timeHold;
    private bool isDragging;
    /// <summary>
    /// Subclasses assign this when a drag starts; Update sends OnDrag only while it is non-null.
    /// </summary>
    protected Transform dragItem;
   
    public virtual void Init(object data)
    {
    }

    public virtual void Init( object parent, object data)
    {
        
    }
    public virtual void OnLongClicked(Vector3 pos)
    {
    }

    public virtual void OnBeginDragVertical(Vector3 pos)
    {
    }
    public virtual void OnBeginDrag(Vector3 pos)
    {
    }
    public virtual void OnDrag(Vector3 pos)
    {
    }

    public virtual void OnEndDrag(Vector3 pos)
    {
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        _isClick = true;
        mouseStartPos = Input.mousePosition;
    }

    private void Update()
    {
        if (_isClick)
        {
            if (!isDragging)
            {
                timeHold += Time.deltaTime;
                // Example: after 0.05 s, moving 20 px up and 10 px across gives 20 - 10 = 10 > 5,
                // so a vertical drag starts; motion that is mostly horizontal never passes this
                // test.
                if (timeHold > 0.05f &&
                    Mathf.Abs(Input.mousePosition.y - mouseStartPos.y) - Mathf.Abs(Input.mousePosition.x - mouseStartPos.x) >
                    5)
                {
                    _isClick = false;
                    timeHold = 0;

                    OnBeginDragVertical(Input.mousePosition);
                    isDragging = true;
                }
            }
        }

        if (isDragging && dragItem != null)
        {
            OnDrag(Input.mousePosition);
        }

        // This checks the global mouse state, so every item resets on any left-button release,
        // even one outside this item.
        if (Input.GetMouseButtonUp(0))
        {
            _isClick = false;
            timeHold = 0;
            if (isDragging)
            {
                isDragging = false;
                OnEndDrag(Input.mousePosition);
            }
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
    }
}
