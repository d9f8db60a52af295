/*
 * Names of the three sorting layers, kept as string constants.
 */
using UnityEngine;

public class GameSortingLayers
{
    public const string Default = "Default";
    public const string Background = "Background";
    public const string Foreground = "Foreground";
}
