/*
 * Pairs a level's file name with its display name.
 */
namespace CellularWarfare
{
    public struct LevelData
    {
        public string filename;
        public string name;
    }
}
