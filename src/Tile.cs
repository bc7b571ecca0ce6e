/*
 * Holds one map square's terrain type, whether it is solid, and its sprite; the constructor
 * derives solidity from the type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VBXSE;

namespace CellularWarfare {
    public class Tile {
        public TileType tileType = TileType.Grass;

        public bool solid = false;
        /// <summary>
        /// Assigned by callers such as Map's sized constructor and erased by Map.Nuke.
        /// </summary>
        public Sprite sprite = null;

        public Tile(TileType type) {
            tileType = type;
            switch (type) {
                case TileType.Grass:
                    solid = false;
                    break;
                // Sea is the only type that sets solid.
                case TileType.Sea:
                    solid = true;
                    break;
                case TileType.Stone:
                    solid = false;
                    break;
            }
        }
    }
}
