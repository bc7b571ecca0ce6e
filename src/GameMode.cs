/*
 * Six game modes, covering play, map editing, menus, sandbox and tutorial.
 */
namespace CellularWarfare
{
    public enum GameMode
    {
        Playing, MapEditor, MainMenu, LevelSelect, Sandbox, Tutorial
    };
}
