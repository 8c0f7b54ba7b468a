/*
 * A plain value record of a tile's location id, row, column and sprite id.
 */
using UnityEngine;

public struct TileInfoTmp
{
    public int locId;
    public int row;
    public int col;
    public uint spriteId;
    /// <summary>
    /// Takes row before col, the reverse of MapObject.SetLocation's order.
    /// </summary>
    public TileInfoTmp(int locId, int row, int col, uint spriteId)
    {
        this.locId = locId;
        this.row = row;
        this.col = col;
        this.spriteId = spriteId;
    }
}
