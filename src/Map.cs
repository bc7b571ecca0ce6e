/*
 * Holds a level's terrain grid and cell grid and converts them to and from a compact byte format.
 * A map is either built blank by the sized constructor, with default cells and grass tiles, or
 * filled by Deserialize. Deserialize reads the stored layout and hands each tile and cell to Main
 * to create. Serialize writes the same layout back in the same order, so the two methods must
 * change together. Nuke erases every sprite the grids hold and drops both arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VBXSE;
using System.Collections.Generic;

namespace CellularWarfare {
    public class Map {
        #region Map Data

        public string name = "Unnamed Map";
        public string nextLevel = "";
        /// <summary>
        /// Stored as a single byte in the file, so only values 0 to 255 survive a save and load.
        /// </summary>
        public int numberOfAllowedActions = 1;

        /// <summary>
        /// Width and height are each written as one byte, which limits a saved map to 255 by 255,
        /// and they must match the array dimensions.
        /// </summary>
        public int width = 0;
        public int height = 0;
        /// <summary>
        /// Both grids are indexed [x, y]; the parameterless constructor leaves them empty at 0 by
        /// 0.
        /// </summary>
        public Cell[,] cells = new Cell[0, 0];
        public Tile[,] tiles = new Tile[0, 0];

        #endregion
        #region Constructors

        public Map() {

        }
        public Map(int width, int height) {
            this.width = width;
            this.height = height;

            cells = new Cell[width, height];
            tiles = new Tile[width, height];

            // Every position gets a default Cell, so Serialize can read isAlive at every position
            // of a freshly built map.
            for (int y1 = 0; y1 < height; y1++) {
                for (int x1 = 0; x1 < width; x1++) {
                    cells[x1, y1] = new Cell();
                }
            }

            for (int y1 = 0; y1 < height; y1++) {
                for (int x1 = 0; x1 < width; x1++) {
                    // Each tile starts as grass, and Main creates its sprite at that tile's grid
                    // position.
                    Tile tile = new Tile(TileType.Grass);
                    tile.sprite = Main.CreateTileSprite(x1, y1, "grass");
                    tiles[x1, y1] = tile;
                } 
            }
        }

        #endregion

        #region Are you in the Map?

        /// <summary>
        /// Valid coordinates run from 0 to width - 1 and 0 to height - 1; on a 10 by 8 map, (9, 7)
        /// passes and (10, 0) fails.
        /// </summary>
        public bool IsInBounds(int x, int y) {
            if (x < 0) return false;
            if (y < 0) return false;
            if (x >= width) return false;
            if (y >= height) return false;
            return true;
        }

        #endregion 
        #region Serialize and Deserialize

        public void Deserialize(byte[] serialized) {
            System.IO.MemoryStream memorystream = new System.IO.MemoryStream(serialized);
            System.IO.BinaryReader binaryreader = new System.IO.BinaryReader(memorystream);
            // One exception object serves all fifteen header checks, so a mismatch at any byte
            // reports the same message and stops before any map field changes.
            System.Exception headerException = new System.Exception("Incorrect header!");
            if (binaryreader.ReadByte() != 'C') throw headerException;
            if (binaryreader.ReadByte() != 'E') throw headerException;
            if (binaryreader.ReadByte() != 'L') throw headerException;
            if (binaryreader.ReadByte() != 'L') throw headerException;
            if (binaryreader.ReadByte() != 'U') throw headerException;
            if (binaryreader.ReadByte() != 'L') throw headerException;
            if (binaryreader.ReadByte() != 'A') throw headerException;
            if (binaryreader.ReadByte() != 'R') throw headerException;

            if (binaryreader.ReadByte() != 'W') throw headerException;
            if (binaryreader.ReadByte() != 'A') throw headerException;
            if (binaryreader.ReadByte() != 'R') throw headerException;
            if (binaryreader.ReadByte() != 'F') throw headerException;
            if (binaryreader.ReadByte() != 'A') throw headerException;
            if (binaryreader.ReadByte() != 'R') throw headerException;
            if (binaryreader.ReadByte() != 'E') throw headerException;

            // Only format version 1 is accepted; if the buffer is too short, ReadByte throws an
            // end-of-stream exception instead.
            if (binaryreader.ReadByte() != 0x01) throw new System.Exception("Version mismatch!");

            // The reserved byte, which Serialize writes as 1, is read and ignored.
            binaryreader.ReadByte();

            numberOfAllowedActions = binaryreader.ReadByte();

            // Each string is a one-byte length followed by that many ASCII bytes; the name is
            // handed to Main.ChangeLevelName.
            int nameLength = binaryreader.ReadByte();
            Main.ChangeLevelName(System.Text.Encoding.ASCII.GetString(binaryreader.ReadBytes(nameLength)));

            int nextLevelLength = binaryreader.ReadByte();
            // A zero length leaves nextLevel at whatever value it already had.
            if (nextLevelLength > 0) {
                nextLevel = System.Text.Encoding.ASCII.GetString(binaryreader.ReadBytes(nextLevelLength));
            }

            width = binaryreader.ReadByte();
            height = binaryreader.ReadByte();
            // Fresh arrays of the stored size are allocated before Main.CreateTile and
            // Main.CreateCell are called for each position.
            tiles = new Tile[width, height];
            cells = new Cell[width, height];

            // Tiles are read row by row with x varying fastest, and the whole tile layer comes
            // before any cell byte; an unknown tile code falls back to grass.
            for (int y1 = 0; y1 < height; y1++) {
                for (int x1 = 0; x1 < width; x1++) {
                    int curTile = binaryreader.ReadByte();
                    TileType tType = TileType.Grass;
                    switch (curTile) {
                        case 0x01:
                            tType = TileType.Grass;
                            break;
                        case 0x02:
                            tType = TileType.Sea;
                            break;
                        case 0x03:
                            tType = TileType.Stone;
                            break;
                    }
                    Main.CreateTile(tType, x1, y1);
                }
            }
            for (int y1 = 0; y1 < height; y1++) {
                for (int x1 = 0; x1 < width; x1++) {
                    int curCell = binaryreader.ReadByte();
                    // Code 0x00 and any unknown code both give CellType.Null.
                    CellType cType = CellType.Null;
                    switch (curCell) {
                        case 0x00:
                            cType = CellType.Null;
                            break;
                        case 0x01:
                            cType = CellType.Normal;
                            break;
                        case 0x02:
                            cType = CellType.Enemy;
                            break;
                    }
                    Main.CreateCell(cType, x1, y1);
                }
            }

            binaryreader.Close();
            memorystream.Close();
        }

        public void Nuke() {
            // Sprites are erased only when both arrays are present; width and height keep their
            // values even after the arrays are set to null.
            if (tiles != null && cells != null) {
                for (int y1 = 0; y1 < height; y1++) {
                    for (int x1 = 0; x1 < width; x1++) {     
                        Cell cCell = cells[x1, y1];
                        if (cCell != null) {
                            if (cCell.sprite != null) {
                                SpriteEngine.EraseGObject(cCell.sprite);
                                cCell.sprite = null;
                            }
                        }
                        cCell = null;
                        Tile cTile = tiles[x1, y1];
                        if (cTile != null) {
                            if (cTile.sprite != null) {
                                SpriteEngine.EraseGObject(cTile.sprite);
                                cTile.sprite = null;
                            }
                        }
                        cTile = null;
                    }
                }
            }
            tiles = null;
            cells = null;
        }

        /// <summary>
        /// A 2 by 2 map named "Test" with no next level serializes to 34 bytes: 15 header bytes,
        /// version, reserved byte, actions, 1 + 4 bytes for the name, 1 byte for the empty next
        /// level, 2 bytes for size, then 4 tile bytes and 4 cell bytes.
        /// </summary>
        public byte[] Serialize() {
            List<byte> btList = new List<byte>();

            btList.Add(0x43);   // cellular header
            btList.Add(0x45);
            btList.Add(0x4C);
            btList.Add(0x4C);
            btList.Add(0x55);
            btList.Add(0x4C);
            btList.Add(0x41);
            btList.Add(0x52);

            btList.Add(0x57);   // warfare header
            btList.Add(0x41);
            btList.Add(0x52);
            btList.Add(0x46);
            btList.Add(0x41);
            btList.Add(0x52);
            btList.Add(0x45);

            btList.Add(0x01);   // version

            btList.Add(0x01);   // reserved byte

            btList.Add((byte)numberOfAllowedActions);   // number of allowed actions

            byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(name);
            // The length is cast to one byte, so the format holds names of at most 255 ASCII
            // bytes.
            btList.Add((byte)nameBytes.Length);
            for (int i = 0; i < nameBytes.Length; i++) {
                btList.Add(nameBytes[i]);
            }

            byte[] nextLevelBytes = System.Text.Encoding.ASCII.GetBytes(nextLevel);
            btList.Add((byte)nextLevelBytes.Length);
            for (int i = 0; i < nextLevelBytes.Length; i++) {
                btList.Add(nextLevelBytes[i]);
            }

            btList.Add((byte)width);
            btList.Add((byte)height);

            for (int y1 = 0; y1 < height; y1++) {
                for (int x1 = 0; x1 < width; x1++) {
                    // A tile type other than the three listed is written as 0x00, which
                    // Deserialize reads back as grass.
                    byte curTile = 0x00;
                    TileType type = tiles[x1, y1].tileType;
                    switch (type) {
                        case TileType.Grass:
                            curTile = 0x01;
                            break;
                        case TileType.Sea:
                            curTile = 0x02;
                            break;
                        case TileType.Stone:
                            curTile = 0x03;
                            break;
                    }
                    btList.Add(curTile);
                }
            }

            for (int y1 = 0; y1 < height; y1++) {
                for (int x1 = 0; x1 < width; x1++) {
                    byte curCell = 0x00;
                    Cell tCell = cells[x1, y1];
                    // Dead cells are saved as 0x00 whatever their type, so they load back as
                    // CellType.Null.
                    if (tCell.isAlive) {
                        CellType type = tCell.cellType;
                        switch (type) {
                            case CellType.Normal:
                                curCell = 0x01;
                                break;
                            case CellType.Enemy:
                                curCell = 0x02;
                                break;
                        }
                    }
                    btList.Add(curCell);
                }
            }

            return btList.ToArray();
        }

        #endregion
    }
}
