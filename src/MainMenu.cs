/*
 * Builds and tears down the main menu's sprites. ShowMainMenu enables the menu background sprite,
 * places the logo and creates five buttons in one row. Each button has two frames, a normal image
 * and a highlight image. HideMainMenu disables the background, erases whichever of those sprites
 * exist and clears the fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VBXSE;

namespace CellularWarfare {
    public static class MainMenu {

        /// <summary>
        /// Each sprite field holds a sprite from ShowMainMenu until HideMainMenu and is null before
        /// the first show and after a hide.
        /// </summary>
        public static Sprite logo = null;

        public static Sprite helpButton = null;
        public static Sprite levelSelectButton = null;
        public static Sprite mapEditButton = null;
        public static Sprite sandboxButton = null;
        public static Sprite exitButton = null;

        /// <summary>
        /// Buttons sit 200 units apart from x = 176, which gives x positions 176, 376, 576, 776 and
        /// 976, all on the row y = 468.
        /// </summary>
        public const int SPACING = 200;

        public const int BUTTON_HELP_X = (SPACING * 0) + 176;
        public const int BUTTON_HELP_Y = 468;

        public const int BUTTON_LEVELSELECT_X = (SPACING * 1) + 176;
        public const int BUTTON_LEVELSELECT_Y = 468;
        
        public const int BUTTON_MAPEDIT_X = (SPACING * 2) + 176;
        public const int BUTTON_MAPEDIT_Y = 468;
        
        public const int BUTTON_SANDBOX_X = (SPACING * 3) + 176;
        public const int BUTTON_SANDBOX_Y = 468;
        
        public const int BUTTON_EXIT_X = (SPACING * 4) + 176;
        public const int BUTTON_EXIT_Y = 468;

        public static void ShowMainMenu() {
            Main.mainMenuSprite.enabled = true;

            logo = SpriteEngine.CreateSprite("logo", 0, 0);
            // Depth 100 is set only on the logo; the buttons keep whatever depth the engine gives
            // them.
            logo.depth = 100;

            helpButton = SpriteEngine.CreateMultiSprite(new string[] { "button_help", "button_help_highlight" }, BUTTON_HELP_X, BUTTON_HELP_Y);
            levelSelectButton = SpriteEngine.CreateMultiSprite(new string[] { "button_levelselect", "button_levelselect_highlight" }, BUTTON_LEVELSELECT_X, BUTTON_LEVELSELECT_Y);
            mapEditButton = SpriteEngine.CreateMultiSprite(new string[] { "button_mapedit", "button_mapedit_highlight" }, BUTTON_MAPEDIT_X, BUTTON_MAPEDIT_Y);
            sandboxButton = SpriteEngine.CreateMultiSprite(new string[] { "button_sandbox", "button_sandbox_highlight" }, BUTTON_SANDBOX_X, BUTTON_SANDBOX_Y);
            exitButton = SpriteEngine.CreateMultiSprite(new string[] { "button_exit", "button_exit_highlight" }, BUTTON_EXIT_X, BUTTON_EXIT_Y);
            
            Audio.ToggleAction(false, false, true);
        }

        public static void HideMainMenu() {
            Main.mainMenuSprite.enabled = false;

            // Because of the null checks, a second call, or a call with no earlier ShowMainMenu,
            // skips erasing and only resets the fields.
            if (logo != null) SpriteEngine.EraseGObject(logo);
            if (helpButton != null) SpriteEngine.EraseGObject(helpButton);
            if (levelSelectButton != null) SpriteEngine.EraseGObject(levelSelectButton);
            if (mapEditButton != null) SpriteEngine.EraseGObject(mapEditButton);
            if (sandboxButton != null) SpriteEngine.EraseGObject(sandboxButton);
            if (exitButton != null) SpriteEngine.EraseGObject(exitButton);

            logo = null;

            helpButton = null;
            levelSelectButton = null;
            mapEditButton = null;
            sandboxButton = null;
            exitButton = null;
        }
    }
}
