/*
 * Checks the game's rules apart from the screens: the life states that Conway computes for a
 * hand-built sandbox grid, how an enemy is killed in one iteration, which tiles the player may
 * choose, which files LoadMap refuses, how cleared records are kept and how the editor's tile
 * choice cycles. Grids are indexed [x, y] and built with Main.CreateCell.
 */
using System.IO;
using CellularWarfare;
using Xunit;

namespace CellularWarfare.Tests
{
    [Collection("Game")]
    public class RuleTests
    {
        private readonly GameFixture fixture;

        public RuleTests(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void LifeStatesFollowTheRulesWithoutEnemiesOrWrapping()
        {
            Main.ChangeMode(GameMode.Sandbox);
            // A lone cell.
            Main.CreateCell(CellType.Normal, 2, 2);
            // A plus sign: the centre has four neighbours.
            Main.CreateCell(CellType.Normal, 10, 10);
            Main.CreateCell(CellType.Normal, 9, 10);
            Main.CreateCell(CellType.Normal, 11, 10);
            Main.CreateCell(CellType.Normal, 10, 9);
            Main.CreateCell(CellType.Normal, 10, 11);
            // Two normal cells and an enemy around an empty tile.
            Main.CreateCell(CellType.Normal, 19, 2);
            Main.CreateCell(CellType.Normal, 21, 2);
            Main.CreateCell(CellType.Enemy, 20, 3);
            // A line on the left edge.
            Main.CreateCell(CellType.Normal, 0, 15);
            Main.CreateCell(CellType.Normal, 0, 16);
            Main.CreateCell(CellType.Normal, 0, 17);

            // Worked counts: (2, 2) has no neighbours and dies, and (10, 10) has four and dies.
            // The arm (9, 10) touches (10, 9), (10, 10) and (10, 11) and survives. The corner (9,
            // 9) touches (10, 9), (9, 10) and (10, 10) and is born.
            CellLifeState[,] states = Conway.CalculateCellLifeStates(Main.map.cells);
            Assert.Equal(CellLifeState.Death, states[2, 2]);
            Assert.Equal(CellLifeState.Death, states[10, 10]);
            Assert.Equal(CellLifeState.Survival, states[9, 10]);
            Assert.Equal(CellLifeState.Birth, states[9, 9]);
            // (20, 2) has two normal neighbours plus the enemy at (20, 3). It stays dead, so the
            // enemy does not count as the third.
            Assert.Equal(CellLifeState.RemainDead, states[20, 2]);
            // (1, 16) touches the three edge cells and is born. (28, 16) would touch them only if
            // the grid wrapped to column 0, and it stays dead.
            Assert.Equal(CellLifeState.Birth, states[1, 16]);
            Assert.Equal(CellLifeState.RemainDead, states[28, 16]);
        }

        [Fact]
        public void AnEnemyWithExactlyThreeNormalNeighboursIsKilled()
        {
            Main.ChangeMode(GameMode.Sandbox);
            // The two groups are ten tiles apart, so they do not affect each other. The enemy at
            // (5, 5) has exactly three normal neighbours above it, and the one at (15, 5) has
            // four.
            Main.CreateCell(CellType.Enemy, 5, 5);
            Main.CreateCell(CellType.Normal, 4, 4);
            Main.CreateCell(CellType.Normal, 5, 4);
            Main.CreateCell(CellType.Normal, 6, 4);
            Main.CreateCell(CellType.Enemy, 15, 5);
            Main.CreateCell(CellType.Normal, 14, 4);
            Main.CreateCell(CellType.Normal, 15, 4);
            Main.CreateCell(CellType.Normal, 16, 4);
            Main.CreateCell(CellType.Normal, 14, 5);

            Conway.SimulateIteration(Main.map.cells);
            // A killed enemy is expected to be dead and turned back to Normal type. The enemy with
            // four normal neighbours lives on as Enemy.
            Assert.False(Main.map.cells[5, 5].isAlive);
            Assert.Equal(CellType.Normal, Main.map.cells[5, 5].cellType);
            Assert.True(Main.map.cells[15, 5].isAlive);
            Assert.Equal(CellType.Enemy, Main.map.cells[15, 5].cellType);
        }

        [Fact]
        public void SelectableTilesAreNextToLivingCellsButNotOnSeaStoneOrEnemies()
        {
            Main.StartGameAtLevel("_02");
            // (11, 12) and (13, 12) are both diagonal to the new cell at (12, 11), and (12, 12) is
            // directly below it. Only (11, 12) is expected to be selectable, so in level _02 the
            // other two must be tiles the rule excludes.
            Main.CreateCell(CellType.Normal, 12, 11);
            Main.GetSelectableTiles();
            Assert.True(Main.selectableTiles[4, 4]);
            Assert.True(Main.selectableTiles[11, 12]);
            Assert.False(Main.selectableTiles[6, 6]);
            Assert.False(Main.selectableTiles[12, 12]);
            Assert.False(Main.selectableTiles[13, 12]);
            Assert.False(Main.selectableTiles[0, 0]);

            // With no actions left, no tile is selectable, not even (4, 4).
            Main.actionsLeft = 0;
            Main.GetSelectableTiles();
            Assert.False(Main.selectableTiles[4, 4]);
        }

        [Fact]
        public void LoadMapRefusesMissingFilesWrongHeadersAndWrongVersions()
        {
            Main.StartGameAtLevel("_01");
            // A failed load is expected to leave the current map object and its name untouched.
            Map before = Main.map;
            Assert.False(Main.LoadMap("missing"));
            Assert.Same(before, Main.map);
            Assert.Equal("First Contact", Main.map.name);

            byte[] level = File.ReadAllBytes("levels/_01.cwl");
            // Each copy of _01 changes one byte: the first byte, in the header, or offset 15,
            // which the test treats as the format version.
            level[0] = (byte)'X';
            File.WriteAllBytes("levels/header.cwl", level);
            level = File.ReadAllBytes("levels/_01.cwl");
            level[15] = 0x02;
            File.WriteAllBytes("levels/version.cwl", level);
            try
            {
                Assert.False(Main.LoadMap("header"));
                Assert.False(Main.LoadMap("version"));
            }
            finally
            {
                File.Delete("levels/header.cwl");
                File.Delete("levels/version.cwl");
            }
        }

        [Fact]
        public void RegisterClearedKeepsTheFewestMoves()
        {
            // Only a lower move count replaces the stored one: 5, then 3, then 4 leaves 3, and the
            // save file holds that single record.
            Main.RegisterCleared("level", 5);
            Main.RegisterCleared("level", 3);
            Main.RegisterCleared("level", 4);
            Assert.Equal(3, Main.clearedLevels["level"]);
            Assert.Equal("level,3", File.ReadAllText("cwsave.dat").Trim());
        }

        [Fact]
        public void EditorTileWrapsBothWays()
        {
            Main.ChangeMode(GameMode.MapEditor);
            // Stepping forward from Enemy wraps to RemoveCell, and stepping back returns to Enemy,
            // so the two are the ends of the cycle.
            MapEditor.editorTile = EditorTile.Enemy;
            MapEditor.ToggleEditorTile(1);
            Assert.Equal(EditorTile.RemoveCell, MapEditor.editorTile);
            MapEditor.ToggleEditorTile(-1);
            Assert.Equal(EditorTile.Enemy, MapEditor.editorTile);
        }
    }
}
