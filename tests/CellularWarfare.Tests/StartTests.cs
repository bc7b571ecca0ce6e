/*
 * Checks what the fixture captured in its first three frames: a 1280 by 720 viewport, the main
 * menu mode and all five main menu buttons. It then goes from the menu into the sandbox, the map
 * editor and level select and back, and runs one more frame to see that the game stays at the
 * menu.
 */
using CellularWarfare;
using Xunit;

namespace CellularWarfare.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void MainMenuIsUpAndEveryModeCanBeEnteredAndLeft()
        {
            Assert.Equal(1280, fixture.game.GraphicsDevice.Viewport.Width);
            Assert.Equal(720, fixture.game.GraphicsDevice.Viewport.Height);
            Assert.Equal(GameMode.MainMenu, fixture.modeAtStart);
            Assert.All(fixture.menuAtStart, Assert.NotNull);

            Main.ChangeMode(GameMode.Sandbox);
            Main.ChangeMode(GameMode.MainMenu);
            Main.ChangeMode(GameMode.MapEditor);
            Main.ChangeMode(GameMode.MainMenu);
            Main.ChangeMode(GameMode.LevelSelect);
            // Level select is expected to find both shipped levels in the fixture's copied levels
            // folder.
            Assert.Contains(LevelSelect.loadedLevels, level => level.filename == "_01");
            Assert.Contains(LevelSelect.loadedLevels, level => level.filename == "_02");
            Main.ChangeMode(GameMode.MainMenu);
            fixture.Frames(1);
            Assert.Equal(GameMode.MainMenu, Main.currentMode);
        }
    }
}
