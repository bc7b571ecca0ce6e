using System;
using System.IO;
using CellularWarfare;
using VBXSE;
using Xunit;

namespace CellularWarfare.Tests
{
    /// <summary>
    /// Starts the real Game1 as Program does, but stepped frame by frame, in a temporary working
    /// folder holding a copy of the shipped levels. The game's GL context belongs to the thread
    /// that made it, so every test runs in one collection on that thread.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 game;
        public string folder;
        // What the first frames showed, before any test changed the mode.
        public GameMode modeAtStart;
        public Sprite[] menuAtStart;

        public GameFixture()
        {
            folder = Path.Combine(Path.GetTempPath(), "cw-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "levels"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "levels")))
            {
                File.Copy(file, Path.Combine(folder, "levels", Path.GetFileName(file)));
            }
            Directory.SetCurrentDirectory(folder);
            game = new Game1();
            game.IsFixedTimeStep = false;
            Frames(3);
            modeAtStart = Main.currentMode;
            menuAtStart = new Sprite[] { MainMenu.helpButton, MainMenu.levelSelectButton, MainMenu.mapEditButton, MainMenu.sandboxButton, MainMenu.exitButton };
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) game.RunOneFrame();
        }

        /// <summary>
        /// Back to the main menu with nothing cleared and no save file, as after a fresh start.
        /// </summary>
        public void Reset()
        {
            Main.HideTextBox();
            Main.ChangeMode(GameMode.MainMenu);
            Main.clearedLevels.Clear();
            File.Delete("cwsave.dat");
        }

        public void Dispose()
        {
            game.Dispose();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(folder, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
