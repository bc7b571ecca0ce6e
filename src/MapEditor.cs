/*
 * Runs the map editor's UI as static state: the selected editor tile, its preview sprite, a
 * coordinate label and seven button sprites, plus a plain per-cell data class. EnterMapEditMode
 * makes sure a usable map exists, switches Main.currentMode to the editor, enables the shared UI
 * and creates the buttons. LeaveMapEditMode hides that UI and erases and nulls each button.
 * ToggleEditorTile cycles the selection and redraws its preview, and PlaceEditorTile applies the
 * selection at a map coordinate through Main. Initialize must run before entering or leaving edit
 * mode, because both set coordinateText without a null check.
 */
using System;
using VBXSE;

namespace CellularWarfare
{
    /// <summary>
    /// Per-cell state; a new Cell starts dead, not recently died, of Normal type and with no
    /// sprite.
    /// </summary>
    public class Cell
    {
        public bool isAlive = false;
        public bool recentlyDied = false;
        public CellType cellType = CellType.Normal;
        public Sprite sprite = null;
    }
    public static class MapEditor
    {
        public static EditorTile editorTile = EditorTile.RemoveCell;
        /// <summary>
        /// Preview of the selected tile, or null while hidden; the show and hide methods erase it
        /// before replacing or clearing it, so at most one preview exists.
        /// </summary>
        public static Sprite eTileSprite = null;
        public static GText coordinateText = null;

        /// <summary>
        /// Button sprites exist only between EnterMapEditMode and LeaveMapEditMode and are null
        /// otherwise.
        /// </summary>
        public static Sprite saveButton = null;
        public static Sprite loadButton = null;
        public static Sprite previousButton = null;
        public static Sprite nextButton = null;
        public static Sprite minusButton = null;
        public static Sprite plusButton = null;
        public static Sprite nameButton = null;

        /// <summary>
        /// Screen positions of the buttons; save, load and name share one X and are spaced 148
        /// apart vertically (28, 176, 324).
        /// </summary>
        public const int BUTTON_SAVE_X = 1126;
        public const int BUTTON_SAVE_Y = 28;

        public const int BUTTON_LOAD_X = 1126;
        public const int BUTTON_LOAD_Y = 176;

        public const int BUTTON_NAME_X = 1126;
        public const int BUTTON_NAME_Y = 324;

        public const int BUTTON_NEXT_X = 112;
        public const int BUTTON_NEXT_Y = 455;

        public const int BUTTON_PREVIOUS_X = 38;
        public const int BUTTON_PREVIOUS_Y = 455;

        public const int BUTTON_MINUS_X = 41;
        public const int BUTTON_MINUS_Y = 263;

        public const int BUTTON_PLUS_X = 106;
        public const int BUTTON_PLUS_Y = 263;

        public static void Initialize()
        {
            coordinateText = SpriteEngine.CreateGText("(0, 0)", 40, 32);
            coordinateText.enabled = false;
        }

        /// <summary>
        /// Steps through EditorTile by position, assuming its values run 0 to count-1. With n
        /// names, +1 from n-1 wraps to 0 and -1 from 0 wraps to n-1. A single wrap is applied, so
        /// the result stays in range only when the change is at most n in size.
        /// </summary>
        public static void ToggleEditorTile(int amountChange = 1)
        {
            int currentTile = (int)editorTile;
            currentTile += amountChange;
            int max = Enum.GetNames(typeof(EditorTile)).Length;
            if (currentTile >= max)
                currentTile = 0;
            if (currentTile < 0)
                currentTile = max - 1;
            editorTile = (EditorTile)currentTile;
            ShowEditorTileSprite();
        }

        public static void ShowEditorTileSprite()
        {
            if (eTileSprite != null)
                SpriteEngine.EraseGObject(eTileSprite);
            // "remove" stays as the image if editorTile matches none of the cases.
            string imageToUse = "remove";
            switch(editorTile)
            {
                case EditorTile.RemoveCell: imageToUse = "remove"; break;
                case EditorTile.Grass: imageToUse = "grass"; break;
                case EditorTile.Sea: imageToUse = "sea"; break;
                case EditorTile.Stone: imageToUse = "stone"; break;
                case EditorTile.Cell: imageToUse = "cell_alive"; break;
                case EditorTile.Enemy: imageToUse = "enemy"; break;
            }
            // Drawn at X 72, between the previous (38) and next (112) buttons on the same row.
            eTileSprite = SpriteEngine.CreateSprite(imageToUse, 72, 455, 1.0f);
            eTileSprite.depth = -500f;
        }
        public static void HideEditorTileSprite()
        {
            if (eTileSprite != null)
                SpriteEngine.EraseGObject(eTileSprite);
            // Cleared unconditionally so a later ShowEditorTileSprite does not erase an already
            // erased sprite.
            eTileSprite = null;
        }

        public static void PlaceEditorTile(int x, int y)
        {
            // Coordinates pass unchanged to Main. Removal calls KillCell with false, and fate
            // markers are refreshed after every placement, removal included.
            switch(editorTile)
            {
                case EditorTile.RemoveCell: Main.KillCell(x, y, false); break;
                case EditorTile.Grass: Main.CreateTile(TileType.Grass, x, y); break;
                case EditorTile.Sea: Main.CreateTile(TileType.Sea, x, y); break;
                case EditorTile.Stone: Main.CreateTile(TileType.Stone, x, y); break;
                case EditorTile.Cell: Main.CreateCell(CellType.Normal, x, y); break;
                case EditorTile.Enemy: Main.CreateCell(CellType.Enemy, x, y); break;
            }
            Main.UpdateFateMarkers();
        }
        public static void EnterMapEditMode()
        {
            // The checks run in order, so each one reads tiles only after the earlier ones confirm
            // it is non-null. A map with an empty first dimension is replaced with a default-sized
            // one.
            bool reallocateMap = false;
            if (Main.map == null)
                reallocateMap = true;
            else if (Main.map.tiles == null)
                reallocateMap = true;
            else if (Main.map.tiles.GetLength(0) == 0)
                reallocateMap = true;
            if (reallocateMap)
                Main.map = new Map(Main.MAP_DEFAULT_WIDTH, Main.MAP_DEFAULT_HEIGHT);
            Main.currentMode = GameMode.MapEditor;
            ShowEditorTileSprite();
            UpdateActionsText();
            Main.actionsText.enabled = true;
            // Shows the overlay using its image index 1.
            Main.uiOverlay.currentImage = 1;
            Main.uiOverlay.enabled = true;
            Main.returnButton.enabled = true;
            coordinateText.enabled = true;
            Main.grid.enabled = true;
            Main.levelNameText.enabled = true;
            Main.UpdateActionsText();
            Main.ChangeLevelName(Main.map.name);

            // Each button gets a normal and a highlight image at depth -11. LeaveMapEditMode must
            // run before entering again, since these assignments replace the references without
            // erasing earlier sprites.
            saveButton = SpriteEngine.CreateMultiSprite(new string[] { "button_save", "button_save_highlight" },
                BUTTON_SAVE_X, BUTTON_SAVE_Y, 1.0f);
            saveButton.depth = -11f;
            loadButton = SpriteEngine.CreateMultiSprite(new string[] { "button_load", "button_load_highlight" },
                BUTTON_LOAD_X, BUTTON_LOAD_Y, 1.0f);
            loadButton.depth = -11f;
            nameButton = SpriteEngine.CreateMultiSprite(new string[] { "button_changename", "button_changename_highlight" },
                BUTTON_NAME_X, BUTTON_NAME_Y, 1.0f);
            nameButton.depth = -11f;
            previousButton = SpriteEngine.CreateMultiSprite(new string[] { "button_previoustile", "button_previoustile_highlight" }, 
                BUTTON_PREVIOUS_X, BUTTON_PREVIOUS_Y, 1.0f);
            previousButton.depth = -11f;
            nextButton = SpriteEngine.CreateMultiSprite(new string[] { "button_nexttile", "button_nexttile_highlight" },
                BUTTON_NEXT_X, BUTTON_NEXT_Y, 1.0f);
            nextButton.depth = -11f;
            minusButton = SpriteEngine.CreateMultiSprite(new string[] { "button_minus", "button_minus_highlight" },
                BUTTON_MINUS_X, BUTTON_MINUS_Y, 1.0f);
            minusButton.depth = -11f;
            plusButton = SpriteEngine.CreateMultiSprite(new string[] { "button_plus", "button_plus_highlight" },
                BUTTON_PLUS_X, BUTTON_PLUS_Y, 1.0f);
            plusButton.depth = -11f;
        }

        /// <summary>
        /// The null checks let this run even if the buttons were never created; nulling afterwards
        /// keeps a second call from erasing again.
        /// </summary>
        public static void LeaveMapEditMode()
        {
            Main.HideFateMarkers();
            HideEditorTileSprite();
            coordinateText.enabled = false;
            Main.uiOverlay.enabled = false;
            Main.returnButton.enabled = false;
            Main.grid.enabled = false;
            Main.levelNameText.enabled = false;
            if (saveButton != null)
                SpriteEngine.EraseGObject(saveButton);
            saveButton = null;
            if (loadButton != null)
                SpriteEngine.EraseGObject(loadButton);
            loadButton = null;
            if (nameButton != null)
                SpriteEngine.EraseGObject(nameButton);
            nameButton = null;
            if (previousButton != null)
                SpriteEngine.EraseGObject(previousButton);
            previousButton = null;
            if (nextButton != null)
                SpriteEngine.EraseGObject(nextButton);
            nextButton = null;
            if (minusButton != null)
                SpriteEngine.EraseGObject(minusButton);
            minusButton = null;
            if (plusButton != null)
                SpriteEngine.EraseGObject(plusButton);
            plusButton = null;
        }

        /// <summary>
        /// Delegates to Main.UpdateActionsText.
        /// </summary>
        public static void UpdateActionsText()
        {
            Main.UpdateActionsText();
        }
    }
}
