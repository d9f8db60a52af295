/*
 * Serializable four-edge offsets; Left and Bot default 5, Right and Top -5.
 */
using UnityEngine;

[System.Serializable]
public class CameraBoundOffset
{
    public float Left = 5;
    public float Right = -5;
    public float Top = -5;
    public float Bot = 5;
}
