/*
 * Names integer layer numbers 8 through 14 for ground, characters, UI, splash, NPCs, chat and
 * objects.
 */
using System;
using UnityEngine;

public class GameLayers
{
    public const int Ground = 8;
    public const int Character = 9;
    public const int UI = 10;
    public const int Splash = 11;
    public const int NPC = 12;
    public const int Chat = 13;
    public const int Object = 14;
}
