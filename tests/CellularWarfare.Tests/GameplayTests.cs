/*
 * Drives the shared game through whole features (tutorial pages, the level list, playing and
 * winning a level, a sandbox generation, text entry, fate markers and music) by calling Main,
 * LevelSelect and Audio directly instead of through input. The constructor calls fixture.Reset, so
 * each test starts at the main menu with no cleared levels and no save file. Level files a test
 * adds are deleted in finally blocks. setfsuid is declared here and also used by MapEditorTests to
 * play and save without write rights.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using CellularWarfare;
using Xunit;

namespace CellularWarfare.Tests
{
    [Collection("Game")]
    public class GameplayTests
    {
        private readonly GameFixture fixture;

        public GameplayTests(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void HowToPlayShowsTenPagesThenReturnsToTheMenu()
        {
            // Entering Tutorial is expected to enable the tutorial sprite on page 0. The loop then
            // advances tutorialState by hand and calls UpdateTutorial, expecting pages 1 to 9 in
            // turn.
            Main.ChangeMode(GameMode.Tutorial);
            Assert.True(Main.tutorialSprite.enabled);
            Assert.Equal(0, Main.tutorialSprite.currentImage);
            for (int page = 1; page <= 9; page++)
            {
                Main.tutorialState += 1;
                Main.UpdateTutorial();
                Assert.Equal(page, Main.tutorialSprite.currentImage);
            }
            // The tenth step, past page 9, is expected to leave the tutorial: the mode goes back
            // to MainMenu and the sprite is disabled.
            Main.tutorialState += 1;
            Main.UpdateTutorial();
            Assert.Equal(GameMode.MainMenu, Main.currentMode);
            Assert.False(Main.tutorialSprite.enabled);
        }

        [Fact]
        public void LevelSelectListsUnderscoreLevelsFirstAndMarksClearedOnes()
        {
            // Aaa.cwl is a copy of a shipped level, so it loads. It must still come after the
            // underscore levels, though ordinal order would put 'A' (0x41) before '_' (0x5F).
            // bad.cwl holds only four bytes and is expected to be left out, which keeps the count
            // at three.
            File.Copy("levels/_01.cwl", "levels/Aaa.cwl");
            File.WriteAllBytes("levels/bad.cwl", new byte[] { 0x43, 0x45, 0x4C, 0x00 });
            try
            {
                // Marking _01 as cleared in 1 move before the list is built is expected to give
                // exactly one clear overlay and one moves overlay reading "1 move".
                Main.clearedLevels["_01"] = 1;
                Main.ChangeMode(GameMode.LevelSelect);
                string[] names = LevelSelect.loadedLevels.Select(level => level.filename).ToArray();
                Assert.Equal(3, names.Length);
                Assert.StartsWith("_", names[0]);
                Assert.StartsWith("_", names[1]);
                Assert.Equal("Aaa", names[2]);
                Assert.Single(LevelSelect.clearOverlays);
                Assert.Equal("1 move", Assert.Single(LevelSelect.movesOverlays).text);

                // Input scrolls by the wheel's movement every frame; a short list stays put.
                LevelSelect.Scroll(0);
                Assert.Equal(LevelSelect.LEVEL_START_Y, LevelSelect.levelButtons[0].position.Y);

                // A player with no write rights on the levels still gets the list and plays them:
                // this thread checks file rights as nobody until setfsuid(0).
                Main.ChangeMode(GameMode.MainMenu);
                // Kept so that NotSame can prove starting _02 replaced the map object.
                Map before = Main.map;
                // setfsuid changes the file uid of the calling thread only, so this works because
                // the game is driven on this thread. The finally block restores uid 0 so later
                // tests in the collection can write again.
                setfsuid(65534);
                try
                {
                    Main.ChangeMode(GameMode.LevelSelect);
                    Assert.Equal(3, LevelSelect.loadedLevels.Count);
                    Main.StartGameAtLevel("_02");
                    Assert.NotSame(before, Main.map);
                    Assert.Equal("Two Foes", Main.map.name);
                }
                finally
                {
                    setfsuid(0);
                }
            }
            finally
            {
                // Removed in finally so that later tests, which expect only the shipped levels,
                // are unaffected even if an assertion fails.
                File.Delete("levels/Aaa.cwl");
                File.Delete("levels/bad.cwl");
            }
        }

        /// <summary>
        /// The Linux C library's setfsuid; internal so that MapEditorTests can call it too.
        /// </summary>
        [DllImport("libc")]
        internal static extern int setfsuid(uint fsuid);

        [Fact]
        public void PlayingTheFirstLevelWinsWithOneBirthAndStoresTheMoves()
        {
            Main.StartGameAtLevel("_01");
            Assert.Equal(1, Main.actionsLeft);
            // A toggle at (20, 20) is expected to be refused: false is returned, the cell stays
            // dead and the one action is not spent.
            Assert.False(Main.ToggleCell(20, 20));
            Assert.False(Main.map.cells[20, 20].isAlive);
            Assert.Equal(1, Main.actionsLeft);
            Assert.True(Main.ToggleCell(11, 9));
            Assert.True(Main.map.cells[11, 9].isAlive);
            Assert.Equal(0, Main.actionsLeft);

            // After the single allowed birth, one Update of 437 ms is expected to take the
            // simulation far enough that the cell at (10, 10) is dead and the game is won.
            Main.StartSimulation();
            Main.Update(437f);
            Assert.False(Main.map.cells[10, 10].isAlive);
            Assert.True(Main.gameFinished);
            // The save file holds the level name and the move count joined by a comma. Clearing
            // clearedLevels and then calling LoadClearFile shows that the record is read back from
            // disk.
            Assert.Equal("_01,1", File.ReadAllText("cwsave.dat").Trim());
            Main.clearedLevels.Clear();
            Main.LoadClearFile();
            Assert.Equal(1, Main.clearedLevels["_01"]);
        }

        [Fact]
        public void SandboxBlinkerFlipsAfterOneGeneration()
        {
            // Three cells in a vertical line at x 5: each end has one neighbour and dies, the
            // middle has two and survives, and (4, 5) and (6, 5) have three each and are born,
            // which gives a horizontal line.
            Main.ChangeMode(GameMode.Sandbox);
            Main.ToggleCell(5, 4);
            Main.ToggleCell(5, 5);
            Main.ToggleCell(5, 6);
            Main.StartSimulation();
            Main.Update(437f);
            Assert.True(Main.map.cells[4, 5].isAlive);
            Assert.True(Main.map.cells[5, 5].isAlive);
            Assert.True(Main.map.cells[6, 5].isAlive);
            Assert.False(Main.map.cells[5, 4].isAlive);
            Assert.False(Main.map.cells[5, 6].isAlive);
            Assert.Equal("Generation: 1", Main.generationText.text);
        }

        [Fact]
        public void TextEntryConfirmsLoadingAndNamingAndCancelsWithoutChange()
        {
            Main.StartGameAtLevel("_01");
            // The entry box is driven without keys: ShowTextBox sets the reason, enteredText is
            // filled in directly and ConfirmEntry acts on it. For Loading it is expected to make
            // _02 the current level, stay in Playing and return input to Normal.
            Main.ShowTextBox("Enter the name of the level to load:", TextEntryReason.Loading);
            Main.enteredText = "_02";
            Main.ConfirmEntry();
            Assert.Equal(GameMode.Playing, Main.currentMode);
            Assert.Equal("_02", Main.currentLevel);
            Assert.Equal("Two Foes", Main.map.name);
            Assert.Equal(InputMode.Normal, Main.inputMode);

            Main.ShowTextBox("What is the name of your level?", TextEntryReason.EnteringName);
            Main.enteredText = "Renamed";
            Main.ConfirmEntry();
            Assert.Equal("Renamed", Main.map.name);

            Main.ShowTextBox("What is the name of your level?", TextEntryReason.EnteringName);
            Main.enteredText = "Other";
            // CancelEntry is expected to discard "Other", keep the earlier name, hide the box and
            // restore Normal input.
            Main.CancelEntry();
            Assert.Equal("Renamed", Main.map.name);
            Assert.False(Main.textBox.enabled);
            Assert.Equal(InputMode.Normal, Main.inputMode);
        }

        [Fact]
        public void FateMarkersShowWhatEachCellWillDoAndHide()
        {
            Main.ChangeMode(GameMode.Sandbox);
            Main.ToggleCell(5, 4);
            Main.ToggleCell(5, 5);
            Main.ToggleCell(5, 6);
            Main.ShowFateMarkers();
            // The two ends die, the middle survives, and the two sides are born.
            var places = Main.fateMarkers.Select(marker => (marker.position.X, marker.position.Y)).OrderBy(p => p).ToArray();
            // Tile coordinates become screen positions through ConvertX and ConvertY. Both lists
            // are sorted, so the order in which the markers were made does not matter.
            var expected = new[] { (5, 4), (5, 5), (5, 6), (4, 5), (6, 5) }
                .Select(p => ((float)Main.ConvertX(p.Item1), (float)Main.ConvertY(p.Item2))).OrderBy(p => p).ToArray();
            Assert.Equal(expected, places);
            Main.HideFateMarkers();
            Assert.Empty(Main.fateMarkers);
        }

        [Fact]
        public void MusicLayersFollowTheScreens()
        {
            // Volumes are menu, main and action music, in that order. After Reset only menu music
            // plays. The test expects playing to switch to main music, the simulation to add
            // action music, a win to silence all three and the tutorial to play action music at
            // half volume.
            Assert.Equal(new[] { 1f, 0f, 0f }, Volumes());
            Main.StartGameAtLevel("_01");
            Assert.Equal(new[] { 0f, 1f, 0f }, Volumes());
            Main.StartSimulation();
            Assert.Equal(new[] { 0f, 1f, 1f }, Volumes());
            Main.Win();
            Assert.Equal(new[] { 0f, 0f, 0f }, Volumes());
            Main.ChangeMode(GameMode.Tutorial);
            Assert.Equal(new[] { 0f, 0f, 0.5f }, Volumes());
        }

        private static float[] Volumes()
        {
            return new[] { Audio.menuMusic.Volume, Audio.mainMusic.Volume, Audio.actionMusic.Volume };
        }
    }
}
