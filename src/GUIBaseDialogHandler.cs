/*
 * Base class for the dialogs UIManager creates. OnInit runs once on creation, and OnBeginShow runs
 * on every show.
 */
using UnityEngine;

public class GUIBaseDialogHandler : MonoBehaviour
{
    public virtual void OnInit()
    {
    }

    public virtual void OnBeginShow(object parameter)
    {
    }
}
