/*
 * Pairs a map point with an NPC type; valid exactly when its point is.
 */
using UnityEngine;

public struct MapNpcInfo
{
    public MapPoint mapPoint;
    public MapNpcType npcType;

    public bool IsValid()
    {
        return mapPoint.IsValid();
    }
}
