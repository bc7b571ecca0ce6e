/*
 * Six map-editor tiles: cell removal, three terrains, cells and enemies.
 */
namespace CellularWarfare
{
    public enum EditorTile
    {
        RemoveCell, Grass, Stone, Sea, Cell, Enemy
    };
}
