/*
 * Serializable pairing of a sprite with a box type, defaulting to none.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

[System.Serializable]
public class SortingToolsList
{
    public Sprite sprite;
    public BoxType boxType = BoxType.none;
}
