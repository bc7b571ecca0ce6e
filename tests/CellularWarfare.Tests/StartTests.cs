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
            fixture.Frames(2);
            Assert.Equal(GameMode.MainMenu, Main.currentMode);
            Assert.NotNull(MainMenu.helpButton);
            Assert.NotNull(MainMenu.levelSelectButton);
            Assert.NotNull(MainMenu.mapEditButton);
            Assert.NotNull(MainMenu.sandboxButton);
            Assert.NotNull(MainMenu.exitButton);

            Main.ChangeMode(GameMode.Sandbox);
            Main.ChangeMode(GameMode.MainMenu);
            Main.ChangeMode(GameMode.MapEditor);
            Main.ChangeMode(GameMode.MainMenu);
            Main.ChangeMode(GameMode.LevelSelect);
            Assert.Contains(LevelSelect.loadedLevels, level => level.filename == "_01");
            Assert.Contains(LevelSelect.loadedLevels, level => level.filename == "_02");
            Main.ChangeMode(GameMode.MainMenu);
            fixture.Frames(1);
            Assert.Equal(GameMode.MainMenu, Main.currentMode);
        }
    }
}
