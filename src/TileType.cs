namespace CellularWarfare
{
    /// <summary>
    /// Three terrain types for a tile: grass, sea and stone.
    /// </summary>
    public enum TileType
    {
        Grass, Sea, Stone
    };
}
