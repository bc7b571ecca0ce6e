/*
 * One long test builds a level in the map editor, gives it a name and a next level, exports it and
 * reads it back, and compares the quarter-size thumbnail with the cell image. It then checks that
 * an empty next-level entry clears the link, that loading from the editor sets the current level
 * and its action count, and that ClearMap resets the name and the count. Last, it checks that a
 * save without write rights shows an error. The exported files are deleted in a finally block.
 */
using System;
using System.IO;
using CellularWarfare;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VBXSE;
using Xunit;

namespace CellularWarfare.Tests
{
    [Collection("Game")]
    public class MapEditorTests
    {
        private readonly GameFixture fixture;

        public MapEditorTests(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void EditedMapSavesWithNextLevelAndWholeMapThumbnail()
        {
            Main.ChangeMode(GameMode.MapEditor);
            // PlaceEditorTile uses whichever tile editorTile holds, so editorTile is set before
            // each placement.
            MapEditor.editorTile = EditorTile.Cell;
            MapEditor.PlaceEditorTile(7, 6);
            MapEditor.editorTile = EditorTile.Enemy;
            MapEditor.PlaceEditorTile(8, 7);
            MapEditor.editorTile = EditorTile.Sea;
            MapEditor.PlaceEditorTile(3, 3);
            Main.ChangeLevelName("Edited");
            // The reason is set directly, without ShowTextBox, so ConfirmEntry treats "_02" as the
            // next level.
            Main.textEntryReason = TextEntryReason.NextMap;
            Main.enteredText = "_02";
            Main.ConfirmEntry();
            Main.ExportMap("edited");
            fixture.Frames(2);

            try
            {
                Assert.True(Main.LoadMap("edited"));
                Assert.Equal("Edited", Main.map.name);
                Assert.Equal("_02", Main.map.nextLevel);
                Assert.True(Main.map.cells[7, 6].isAlive);
                Assert.Equal(CellType.Normal, Main.map.cells[7, 6].cellType);
                Assert.Equal(CellType.Enemy, Main.map.cells[8, 7].cellType);
                Assert.False(Main.map.cells[0, 0].isAlive);
                Assert.Equal(TileType.Sea, Main.map.tiles[3, 3].tileType);
                Assert.Equal(TileType.Grass, Main.map.tiles[0, 0].tileType);

                Texture2D thumbnail = Texture2D.FromFile(SpriteEngine.graphics.GraphicsDevice, "levels/edited.png");
                // 232 by 176 pixels at 8 pixels per tile (a quarter of the 32-pixel cell image)
                // means a map of 29 by 22 tiles.
                Assert.Equal(232, thumbnail.Width);
                Assert.Equal(176, thumbnail.Height);
                // Pixels are read row by row, so a pixel's index is x + y × width. Pixel (60, 52)
                // lies 4 pixels into the 8-pixel tile and matches pixel (16, 16) of the 32-pixel
                // cell image scaled to a quarter.
                Color[] pixels = new Color[232 * 176];
                thumbnail.GetData(pixels);
                Texture2D cell = Texture2D.FromFile(SpriteEngine.graphics.GraphicsDevice, Path.Combine(AppContext.BaseDirectory, "Content/Graphics/cell_alive.png"));
                Color[] cellColor = new Color[32 * 32];
                cell.GetData(cellColor);
                // Tile (7, 6) is 8 by 8 pixels at (56, 48) in the quarter-size thumbnail.
                Assert.Equal(cellColor[16 + 16 * 32], pixels[60 + 52 * 232]);

                Main.textEntryReason = TextEntryReason.NextMap;
                Main.enteredText = "";
                // An empty entry is expected to remove the next-level link.
                Main.ConfirmEntry();
                Assert.Equal("", Main.map.nextLevel);

                // L in the editor makes the loaded level the one play names; C shows the new map.
                Main.textEntryReason = TextEntryReason.Loading;
                Main.enteredText = "_02";
                Main.ConfirmEntry();
                Assert.Equal("_02", Main.currentLevel);
                Assert.Equal("2", Main.actionsText.text);
                Main.ClearMap();
                Assert.Equal("Unnamed Map", Main.levelNameText.text);
                Assert.Equal("1", Main.actionsText.text);

                // A save into levels that can't be written says so, and the game goes on.
                GameplayTests.setfsuid(65534);
                try
                {
                    Main.textEntryReason = TextEntryReason.Saving;
                    Main.enteredText = "locked";
                    Main.ConfirmEntry();
                }
                finally
                {
                    GameplayTests.setfsuid(0);
                }
                Assert.Equal("Could not save the level.", Main.errorGText.text);
            }
            finally
            {
                // ExportMap wrote both the level and its thumbnail, so both are removed.
                File.Delete("levels/edited.cwl");
                File.Delete("levels/edited.png");
            }
        }
    }
}
