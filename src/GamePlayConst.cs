/*
 * Gameplay values: bait clip time, default undead count, slot width, mother-tree-to-undead offset.
 */
using UnityEngine;

public sealed class GamePlayConst
{
    public const float TIME_FISH_EAT_BAIT_CLIP = 4;
    public const int DEFAULT_UNDEAD_COUNT = 5;

    public const float SLOT_WIDTH = 3.88f;
    public const float OFFSET_MOTHERTREE_UNDEAD = 3.7f;
}
