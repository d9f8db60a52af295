/*
 * Component whose Start and Update have empty bodies.
 */
using UnityEngine;

public class ItemDragHandler : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
