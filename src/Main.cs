/*
 * Runs a grid game built on Conway-style generations: levels where a limited number of cell
 * toggles must clear every enemy cell, plus a sandbox and a map editor, all drawn through the
 * sprite engine. Initialize creates every scene object once and mostly hidden, and the mode
 * switcher then turns groups of them on and off through paired enter and leave methods. Update
 * advances the running simulation on a fixed millisecond timer, fades recently killed cells and
 * recenters the text entry box. Static fields hold the shared state: the current map, mode,
 * remaining actions, generation count, sprite lists and the level name that loading, saving,
 * winning and screenshots all use.
 */
using System;
using System.Collections.Generic;

using VBXSE;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace CellularWarfare
{
    public static class Main
    {
        // Constants
        public const int MAP_OFFSET_X = 176;
        public const int MAP_OFFSET_Y = 8;
        /// <summary>
        /// Size of a fresh map in tiles; 29 by 22 tiles of 32 pixels covers 928 by 704 pixels, the
        /// region CropScreenshot cuts out.
        /// </summary>
        public const int MAP_DEFAULT_WIDTH = 29;
        public const int MAP_DEFAULT_HEIGHT = 22;
        public const int TILE_SIZE_X = 32;
        public const int TILE_SIZE_Y = 32;

        public const int TEXTBOX_MESSAGE_Y = 290;
        public const int TEXTBOX_ENTERED_Y = 388;

        public const int BUTTON_PLAY_X = 1126;
        public const int BUTTON_PLAY_Y = 63;
        public const int BUTTON_RETRY_X = 1126;
        public const int BUTTON_RETRY_Y = 315;
        public const int BUTTON_RETURN_X = 1126;
        public const int BUTTON_RETURN_Y = 567;

        public const int TEXT_LEVELNAME_X = 86;
        public const int TEXT_LEVELNAME_Y = 300;
        public const int TEXT_GENERATION_X = 86;
        public const int TEXT_GENERATION_Y = 330;
        public const float TEXT_LEVELNAME_SCALE = 0.7f;
        public const float TEXT_GENERATION_SCALE = 0.7f;

        // Various variables

        public static bool simulationRunning = false;
        public static Map map = null;

        /// <summary>
        /// Starts as MainMenu, so Initialize can show the menu directly without going through
        /// ChangeMode.
        /// </summary>
        public static GameMode currentMode = GameMode.MainMenu;

        /// <summary>
        /// Toggles left in play mode; GetSelectableTiles marks nothing once this reaches zero.
        /// </summary>
        public static int actionsLeft = 0;
        public static bool gameFinished = false;

        public static InputMode inputMode = InputMode.Normal;

        /// <summary>
        /// Base file name used by Restart, Win's score record and the screenshot path.
        /// </summary>
        public static string currentLevel = "";

        public static int currentGeneration = 0;

        /// <summary>
        /// Maps a level name to the fewest moves it was cleared in, loaded from and saved to
        /// cwsave.dat.
        /// </summary>
        public static Dictionary<string, int> clearedLevels = new Dictionary<string, int>();

        #region Sprite references
        // Sprites
        public static Sprite cursor = null;

        /// <summary>
        /// Sprites currently marking tiles the player may toggle; HideSelectableTiles erases every
        /// one before the list is rebuilt.
        /// </summary>
        public static List<Sprite> selectables = new List<Sprite>();
        /// <summary>
        /// Whether this list is non-empty is how UpdateFateMarkers decides that markers are on
        /// screen and need redrawing.
        /// </summary>
        public static List<Sprite> fateMarkers = new List<Sprite>(); // i wouldn't call it a fate marker, it's more of what the cell will do next generation, but sure, "fate marker" it is

        // GObjects, gross text objects
        public static GText actionsText = null;
        public static Sprite victoryOverlay = null;
        public static Sprite grid = null;
        public static Sprite uiOverlay = null;

        public static Sprite mainMenuSprite = null;

        public static Sprite tutorialSprite = null;

        // Used in play mode
        public static GText levelNameText = null;
        public static GText errorGText = null;
        public static GText generationText = null;

        public static Sprite playButton = null;
        public static Sprite returnButton = null;
        public static Sprite retryButton = null;

        // Simulation timer
        private static float timer_current = 0;
        /// <summary>
        /// The interval between generations in milliseconds.
        /// </summary>
        private static float timer_iteration = 436f;

        // Used for death animation
        public static float deathTimer_current = 0;
        /// <summary>
        /// Milliseconds over which a corpse sprite fades from opaque to invisible.
        /// </summary>
        public static float deathTimer_target = 500;

        // Used for text entry
        public static Sprite textBox = null;
        public static GText textBoxMessage = null;
        public static GText textBoxEnteredText = null;
        public static string enteredText = "";
        /// <summary>
        /// Chosen by ShowTextBox and read by ConfirmEntry to decide what the typed text is used
        /// for.
        /// </summary>
        public static TextEntryReason textEntryReason = TextEntryReason.None;
        #endregion

        /// <summary>
        /// Indexed [x, y] like map.cells, and rebuilt at full map size by GetSelectableTiles; it
        /// starts empty, so it must be rebuilt before ToggleCell runs in play mode.
        /// </summary>
        public static bool[,] selectableTiles = new bool[0, 0];


        /// <summary>
        /// Values 0 to 9 select the tutorial image; 10 or more makes UpdateTutorial return to the
        /// main menu.
        /// </summary>
        public static int tutorialState = 0;

        // Screenshots
        public static RenderTarget2D screenshotTarget = null;
        public static string takingScreenshotName = "";
        /// <summary>
        /// TakeScreenshot sets this to Rendering, and Update calls CropScreenshot once it reads
        /// Cropping.
        /// </summary>
        public static ScreenShotState screenShotState = ScreenShotState.None;

        /// <summary>
        /// Creates all our scene objects.
        /// </summary>
        public static void Initialize()
        {
            // Every object is created once here and then enabled or disabled by the mode methods
            // instead of being recreated.
            grid = SpriteEngine.CreateSprite("grid2", MAP_OFFSET_X, MAP_OFFSET_Y, 1f);
            grid.depth = -8;

            // Image index 0 is the play overlay, 1 the map editor overlay and 2 the sandbox
            // overlay, as picked by EnterPlayMode and EnterSandbox.
            uiOverlay = SpriteEngine.CreateMultiSprite
            (
                new string[] {
                "ui_overlay",
                "ui_overlay_mapedit",
                "ui_overlay_sandbox"
                }, 
                0, 0, 1f);

            uiOverlay.depth = -9;

            cursor = SpriteEngine.CreateSprite("cursor", 0, 0, 1f);
            cursor.depth = -1000;

            grid.enabled = false;

            uiOverlay.enabled = false;

            mainMenuSprite = SpriteEngine.CreateSprite("mainmenu", 0, 0, 1f);
            mainMenuSprite.depth = 200;
            mainMenuSprite.enabled = false;

            textBox = SpriteEngine.CreateSprite("textbox", 0, 0, 1f);
            textBox.depth = -600;
            textBox.enabled = false;
            textBoxMessage = SpriteEngine.CreateGText("", 640, TEXTBOX_MESSAGE_Y);
            textBoxMessage.depth = -610;
            textBoxMessage.enabled = false;
            textBoxEnteredText = SpriteEngine.CreateGText("", 640, TEXTBOX_ENTERED_Y);
            textBoxEnteredText.depth = -610;
            textBoxEnteredText.enabled = false;

            // Four images, a normal and a highlighted version for both play and pause.
            playButton = SpriteEngine.CreateMultiSprite(
                new string[]
                {
                    "button_play",
                    "button_play_highlight",
                    "button_pause",
                    "button_pause_highlight"
                },
                BUTTON_PLAY_X, BUTTON_PLAY_Y, 1f);

            playButton.depth = -11;
            playButton.enabled = false;

            returnButton = SpriteEngine.CreateMultiSprite(
                new string[]
                {
                    "button_main",
                    "button_main_highlight"
                },
            BUTTON_RETURN_X, BUTTON_RETURN_Y, 1f);

            returnButton.depth = -11;
            returnButton.enabled = false;

            retryButton = SpriteEngine.CreateMultiSprite(
                new string[]
                {
                    "button_retry",
                    "button_retry_highlight"
                },
            BUTTON_RETRY_X, BUTTON_RETRY_Y, 1f);

            retryButton.depth = -11;
            retryButton.enabled = false;

            levelNameText = SpriteEngine.CreateGText("Unnamed Map", TEXT_LEVELNAME_X, TEXT_LEVELNAME_Y);
            levelNameText.scale = TEXT_LEVELNAME_SCALE;
            levelNameText.depth = -11;
            levelNameText.enabled = false;

            generationText = SpriteEngine.CreateGText("Generation: 0", TEXT_GENERATION_X, TEXT_GENERATION_Y);
            generationText.scale = TEXT_GENERATION_SCALE;
            generationText.depth = -11;
            generationText.enabled = false;

            // Left enabled from the start; it shows nothing until SetErrorText gives it a message.
            errorGText = SpriteEngine.CreateGText("", 640, 660);
            errorGText.depth = -500;
            errorGText.color = Color.Red;

            // Ten tutorial pages, matching tutorialState values 0 through 9.
            tutorialSprite = SpriteEngine.CreateMultiSprite(
                new string[]
                {
                    "howtoplay1","howtoplay2","howtoplay3","howtoplay4","howtoplay5","howtoplay6","howtoplay7","howtoplay8","howtoplay9","howtoplay10"
                },
            0, 0, 1f);
            tutorialSprite.depth = -900;
            tutorialSprite.enabled = false;

            // Initialize the map editor
            MapEditor.Initialize();

            // Scaled by 6, so UpdateActionsText multiplies the measured width by this scale when
            // centering the number.
            actionsText = SpriteEngine.CreateGText("1", 40, 108);
            actionsText.scale = 6f;
            actionsText.enabled = false;

            // Load clear save file
            LoadClearFile();

            OnlineHighScores.Initialize();

            Audio.StartMusic(false);
            MainMenu.ShowMainMenu();
        }

        /// <summary>
        /// Update game logic.
        /// </summary>
        /// <param name="milliseconds"></param>
        public static void Update(float milliseconds)
        {
            // The cropping step runs before any game logic, so the screenshot is saved on the
            // frame after its state changes to Cropping.
            if (screenShotState == ScreenShotState.Cropping)
            {
                CropScreenshot();
            }

            switch (currentMode)
            {
                // All three board modes share the simulation timer and corpse fading, and all of
                // them need map to be set.
                case GameMode.Playing:
                case GameMode.MapEditor:
                case GameMode.Sandbox:

                    /*
                     * CHECK FOR SIMULATION
                     */
                    if (simulationRunning == true)
                    {
                        // The leftover time is kept after each generation, so timing does not
                        // drift: at 430 ms plus a 20 ms frame the total is 450, one generation
                        // runs and 14 ms carry over. At most one generation is produced per frame,
                        // however long the frame.
                        timer_current += milliseconds;

                        if (timer_current > timer_iteration)
                        {
                            // Fate markers are redrawn after the cells are replaced, so they show
                            // what the new board will do next.
                            map.cells = Conway.SimulateIteration(map.cells);
                            timer_current -= timer_iteration;
                            UpdateFateMarkers();
                            currentGeneration++;
                            UpdateGenerationText();

                            // The win check and selectable tiles apply only to play mode; the
                            // sandbox and editor just keep simulating.
                            if (currentMode == GameMode.Playing)
                            {
                                if (CheckWinCondition())
                                {
                                    Win();
                                }
                                else
                                {
                                    GetSelectableTiles();
                                    ShowSelectableTiles();
                                }
                            }
                        }
                    }

                    // Update dead cells
                    deathTimer_current += milliseconds;
                    float alpha = 1f - (deathTimer_current / deathTimer_target);

                    if (alpha > 1f)alpha = 1f;
                    if (alpha < 0f) alpha = 0f;

                    // Every channel, alpha included, is scaled by the same value, which fades the
                    // sprite toward transparent.
                    Color color = new Color(alpha, alpha, alpha, alpha);

                    for (int y = 0; y < map.height; y++)
                    {
                        for (int x = 0; x < map.width; x++)
                        {
                            Cell cell = map.cells[x, y];

                            // Reads every slot without a null check, so in these modes every cell
                            // slot must hold a Cell.
                            if (cell.recentlyDied)
                            {
                                if (cell.sprite != null)
                                {
                                    cell.sprite.color = color;
                                }
                            }
                        }
                    }

                    break;
            }

            Input.Update(milliseconds);
            // The trailing underscore works as a text cursor, and the line is recentered on x =
            // 640 each frame as its width changes.
            textBoxEnteredText.text = enteredText + "_";
            textBoxEnteredText.SetX(640f - SpriteEngine.spriteFont.MeasureString(textBoxEnteredText.text).X / 2f);
        }

        /// <summary>
        /// A tile is selectable when any cell in its 3x3 block, itself included, is a live Normal
        /// cell. The later checks override that in order: solid and stone tiles are excluded, a
        /// live Normal cell on the tile makes it selectable again even on solid ground so it can be
        /// killed, and an enemy cell always excludes it.
        /// </summary>
        public static void GetSelectableTiles()
        {
            // A new array each call clears earlier marks; with no actions left it stays all false,
            // so nothing is shown and ToggleCell refuses every tile in play mode.
            selectableTiles = new bool[map.width, map.height];

            if (actionsLeft > 0)
            {
                for (int y = 0; y < map.height; y++)
                {
                    for (int x = 0; x < map.width; x++)
                    {

                        for (int yo = -1; yo < 2; yo++)
                        {
                            for (int xo = -1; xo < 2; xo++)
                            {
                                int fx = x + xo;
                                int fy = y + yo;

                                // Neighbors past the map edge are skipped, so corner tiles look at
                                // only four positions.
                                if (map.IsInBounds(fx, fy))
                                {
                                    Cell c = map.cells[fx, fy];

                                    if (c.isAlive && c.cellType == CellType.Normal)
                                        selectableTiles[x, y] = true;
                                }
                            }
                        }

                        Tile tile = map.tiles[x, y];

                        if (tile != null)
                        {
                            if (tile.solid == true) selectableTiles[x, y] = false;
                            if (tile.tileType == TileType.Stone) selectableTiles[x, y] = false;
                        }

                        Cell cell = map.cells[x, y];

                        // The block check above reads cells without null checks, so this null
                        // check only protects this line.
                        if (cell != null)
                        {
                            if (cell.isAlive && cell.cellType == CellType.Normal) selectableTiles[x, y] = true;
                            if (cell.cellType == CellType.Enemy) selectableTiles[x, y] = false;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Existing markers are erased first, then one animated sprite is created at the screen
        /// position of each tile marked true.
        /// </summary>
        public static void ShowSelectableTiles()
        {
            HideSelectableTiles();

            string[] animList = new string[] { "selectable1", "selectable2", "selectable3" };

            for (int y = 0; y < map.height; y++)
            {
                for (int x = 0; x < map.width; x++)
                {
                    if (selectableTiles[x, y])
                    {
                        Sprite selectable = SpriteEngine.CreateMultiSprite(animList, ConvertX(x), ConvertY(y), 1f);
                        selectable.depth = -2;
                        // Each marker gets its own animation starting at the first selectable
                        // image and is started straight away.
                        selectable.AddAnimation("default", new Animation("default", "selectable1", 3, 200f));
                        selectable.ChangeAnimation("default");
                        selectables.Add(selectable);
                    }
                }
            }
        }

        /// <summary>
        /// Erases the sprites from the engine before clearing the list, so the markers leave the
        /// screen and are not only forgotten.
        /// </summary>
        public static void HideSelectableTiles()
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                if (selectables[i] != null)
                    SpriteEngine.EraseGObject(selectables[i]);

                selectables[i] = null;
            }
            selectables.Clear();
        }

        /// <summary>
        /// Runs the same life-state calculation the simulation uses, then places a life marker
        /// where a cell survives or is born and a death marker where it dies; positions with any
        /// other state get no marker.
        /// </summary>
        public static void ShowFateMarkers()
        {
            HideFateMarkers();

            string[] deathAniList = new string[] { "fate_death4"};
            string[] lifeAniList = new string[] { "fate_life4" };

            // Reused across the loop; it is only read when validCell has just set it for the
            // current cell.
            string[] animList = new string[0];

            CellLifeState[,] fateCheck = Conway.CalculateCellLifeStates(map.cells);

            for (int y = 0; y < map.height; y++)
            {
                for (int x = 0; x < map.width; x++)
                {
                    bool validCell = false;

                    if (fateCheck[x, y] == CellLifeState.Survival || fateCheck[x, y] == CellLifeState.Birth)
                    {
                        validCell = true;
                        animList = lifeAniList;
                    }
                    else if (fateCheck[x, y] == CellLifeState.Death)
                    {
                        validCell = true;
                        animList = deathAniList;
                    }

                    if (validCell)
                    {
                        Sprite fate = SpriteEngine.CreateMultiSprite(animList, ConvertX(x), ConvertY(y), 1f);
                        fate.depth = -1;
                        fateMarkers.Add(fate);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws markers only if some are already showing, so markers that are turned off stay
        /// off through later generations and edits.
        /// </summary>
        public static void UpdateFateMarkers()
        {
            if(fateMarkers.Count > 0) ShowFateMarkers();
        }

        public static void HideFateMarkers()
        {
            for (int i = 0; i < fateMarkers.Count; i++)
            {
                if (fateMarkers[i] != null)
                    SpriteEngine.EraseGObject(fateMarkers[i]);

                fateMarkers[i] = null;
            }
            fateMarkers.Clear();
        }

        /// <summary>
        /// Returns false for out-of-range positions and, in play mode, for tiles not marked
        /// selectable. A live cell is removed with no corpse, a dead one is born, and only a real
        /// change costs an action and refreshes the selection, markers and counter.
        /// </summary>
        public static bool ToggleCell(int x, int y)
        {
            if (map.IsInBounds(x, y))
            {
                if (currentMode == GameMode.Playing)
                {
                    // Check if it's a selectable tile
                    if (!selectableTiles[x, y]) return false;
                }

                Cell targetCell = map.cells[x, y];

                bool changed = false;

                if (targetCell.isAlive)
                {
                    // No corpse is shown, so a cell the player removes disappears at once instead
                    // of fading.
                    changed = KillCell(x, y, false);
                }
                else
                {
                    changed = BirthCell(x, y);
                }

                if (changed)
                {
                    // This decrement has no mode check; the refresh below rebuilds selectable
                    // tiles from the new count.
                    actionsLeft--;


                    GetSelectableTiles();
                    ShowSelectableTiles();


                    UpdateFateMarkers();


                    UpdateActionsText();
                }

                return changed;
            }

            return false;
        }

        /// <summary>
        /// Refuses solid tiles unless force is set; the tile slot must not be null because solid is
        /// read without a check.
        /// </summary>
        public static bool BirthCell(int x, int y, bool force = false)
        {
            if (map.tiles[x, y].solid && !force) return false;

            return CreateCell(CellType.Normal, x, y);
        }

        /// <summary>
        /// Replaces the slot with a new Cell and erases any old sprite first. CellType.Null clears
        /// the position, leaving a dead Normal cell with no sprite. The method returns true in
        /// every case.
        /// </summary>
        public static bool CreateCell(CellType type, int x, int y)
        {
            Cell cell = map.cells[x, y];

            // Erase existing sprite
            if (cell != null)
            {
                if (cell.sprite != null)
                {
                    SpriteEngine.EraseGObject(cell.sprite);
                }
            }

            cell = new Cell();
            cell.cellType = type;
            if (cell.cellType != CellType.Null)
            {
                cell.isAlive = true;
                // Types other than Normal and Enemy keep this default image.
                String name = "cell_alive";
                switch (type)
                {
                    case CellType.Normal:
                        name = "cell_alive";
                        break;
                    case CellType.Enemy:
                        name = "enemy";
                        break;
                }
                cell.sprite = CreateCellSprite(x, y, name);
            }
            else
            {
                cell.cellType = CellType.Normal;
                cell.isAlive = false;
            }
            map.cells[x, y] = cell;
            return true;
        }

        /// <summary>
        /// Replaces the tile and its sprite the same way CreateCell does; types not listed below
        /// are drawn as grass.
        /// </summary>
        public static bool CreateTile(TileType type, int x, int y)
        {
            Tile tile = map.tiles[x, y];

            // Erase existing sprite
            if (tile != null)
            {
                if (tile.sprite != null)
                {
                    SpriteEngine.EraseGObject(tile.sprite);
                }
            }

            tile = new Tile(type);
            map.tiles[x, y] = tile;

            // Add sprite
            String spriteName = "grass";
            switch (type)
            {
                case TileType.Grass:
                    spriteName = "grass";
                    break;
                case TileType.Sea:
                    spriteName = "sea";
                    break;
                case TileType.Stone:
                    spriteName = "stone";
                    break;
            }

            tile.sprite = CreateTileSprite(x, y, spriteName);

            return true;
        }

        /// <summary>
        /// Turns the cell into a dead Normal cell. With showCorpse it gets a cell_died sprite and
        /// recentlyDied, which Update fades out. Returns false only for an empty slot.
        /// </summary>
        public static bool KillCell(int x, int y, bool showCorpse = true)
        {
            Cell cell = map.cells[x, y];
            if (cell != null)
            {
                cell.isAlive = false;
                cell.cellType = CellType.Normal;

                if (cell.sprite != null)
                {
                    SpriteEngine.EraseGObject(cell.sprite);
                    cell.sprite = null;
                }

                if (showCorpse)
                {

                    cell.sprite = CreateCellSprite(x, y, "cell_died");
                    cell.recentlyDied = true;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// True when no live enemy cell remains, which includes a map that never had any enemies.
        /// </summary>
        public static bool CheckWinCondition()
        {
            int totalNumberOfFoes = 0;

            for (int y = 0; y < map.height; y++)
            {
                for (int x = 0; x < map.width; x++)
                {
                    Cell cell = map.cells[x, y];
                    if (cell != null)
                    {
                        if (cell.cellType == CellType.Enemy && cell.isAlive == true) totalNumberOfFoes += 1;
                    }
                }
            }

            if (totalNumberOfFoes == 0) return true;

            return false;
        }

        public static void Win()
        {
            Audio.StopMusic();

            // Audio is left alone here because the music is stopped above and the victory sound
            // plays below.
            StopSimulation(false);

            victoryOverlay = SpriteEngine.CreateSprite("victory_overlay", 0, 0, 1f);
            victoryOverlay.depth = -500;
            gameFinished = true;
            Audio.PlaySound("victory");

            // Moves spent are allowed minus left; with 5 allowed and 2 left, 3 moves are recorded.
            RegisterCleared(currentLevel, (map.numberOfAllowedActions - actionsLeft));
        }

        /// <summary>
        /// currentMode is set first because UpdateActionsText checks it, and actionsLeft is reset
        /// before GetSelectableTiles because the selection is empty when no actions are left.
        /// </summary>
        public static void EnterPlayMode()
        {
            currentMode = GameMode.Playing;

            // Reset our actions
            actionsLeft = map.numberOfAllowedActions;
            UpdateActionsText();

            // Update selectables
            GetSelectableTiles();
            ShowSelectableTiles();

            gameFinished = false;

            // Image 0 is the plain play overlay.
            uiOverlay.currentImage = 0;
            uiOverlay.enabled = true;
            actionsText.enabled = true;
            playButton.enabled = true;
            returnButton.enabled = true;
            retryButton.enabled = true;
            grid.enabled = true;
            levelNameText.enabled = true;
            generationText.enabled = true;

            currentGeneration = 0;
            UpdateGenerationText();

            Audio.ToggleAction(false);
        }

        /// <summary>
        /// Hides only the play-specific objects; the grid, overlay and action counter are turned
        /// off by LeaveFieldMode when ChangeMode leaves the board modes.
        /// </summary>
        public static void LeavePlayMode(bool stopMusic = true)
        {
            HideSelectableTiles();
            HideFateMarkers();

            playButton.enabled = false;
            returnButton.enabled = false;
            retryButton.enabled = false;

            if (victoryOverlay != null)
            {
                SpriteEngine.EraseGObject(victoryOverlay);
                victoryOverlay = null;
            }

            levelNameText.enabled = false;
            generationText.enabled = false;

            StopSimulation();
        }

        /// <summary>
        /// A default-size map is created only when there is no map or its tile array is empty;
        /// otherwise the current map is kept.
        /// </summary>
        public static void EnterSandbox()
        {
            bool createMap = false;

            if (map == null)
                createMap = true;
            else if(map.tiles == null)
                createMap = true;
            else if(map.tiles.GetLength(0) == 0)
                createMap = true;

            if(createMap)
                map = new Map(MAP_DEFAULT_WIDTH, MAP_DEFAULT_HEIGHT);

            currentMode = GameMode.Sandbox;
            
            gameFinished = false;

            // Image 2 is the sandbox overlay; the action counter and retry button stay hidden
            // because the sandbox does not count actions.
            uiOverlay.currentImage = 2;
            uiOverlay.enabled = true;
            playButton.enabled = true;
            returnButton.enabled = true;
            grid.enabled = true;
            generationText.enabled = true;

            currentGeneration = 0;
            UpdateGenerationText();
            
            Audio.ToggleAction(false);
        }

        public static void LeaveSandbox(bool stopMusic = true)
        {
            HideFateMarkers();

            playButton.enabled = false;
            returnButton.enabled = false;
            generationText.enabled = false;

            StopSimulation();

            map.Nuke();
        }

        /// <summary>
        /// Clears the map and hides the objects shared by every board mode; ChangeMode calls it
        /// only when moving to a mode that does not use the board.
        /// </summary>
        public static void LeaveFieldMode()
        {
            map.Nuke();
            grid.enabled = false;
            uiOverlay.enabled = false;
            actionsText.enabled = false;
        }

        public static void ToggleSimulation()
        {
            if (simulationRunning)
                StopSimulation();
            else
                StartSimulation();
        }

        public static void StartSimulation()
        {
            simulationRunning = true;
            // Resetting the timer means the first generation comes one full interval after the
            // start, not straight away.
            timer_current = 0;

            Audio.ToggleAction(simulationRunning);
        }

        public static void StopSimulation(bool affectAudio = true)
        {
            simulationRunning = false;

            if (affectAudio)
                Audio.ToggleAction(simulationRunning);
        }

        /// <summary>
        /// The editor shows the map's allowed action count rather than the remaining count.
        /// Centering on x = 85 at scale 6: text 10 pixels wide at unit scale starts at 85 - 10 * 6
        /// / 2 = 55.
        /// </summary>
        public static void UpdateActionsText()
        {
            int number = actionsLeft;
            if (currentMode == GameMode.MapEditor) number = map.numberOfAllowedActions;
            actionsText.text = Convert.ToString(number);
            actionsText.SetX(85f - SpriteEngine.spriteFont.MeasureString(actionsText.text).X * actionsText.scale / 2);
        }

        public static Sprite CreateCellSprite(int x, int y, string name)
        {
            Sprite cellSprite = VBXSE.SpriteEngine.CreateSprite(name, ConvertX(x), ConvertY(y), 1f);

            cellSprite.depth = -5;

            return cellSprite;
        }

        public static Sprite CreateTileSprite(int x, int y, string name)
        {
            return VBXSE.SpriteEngine.CreateSprite(name, ConvertX(x), ConvertY(y), 1f);
        }

        /// <summary>
        /// Tile column to screen x: column 3 gives 176 + 3 * 32 = 272.
        /// </summary>
        public static int ConvertX(int x)
        {
            return MAP_OFFSET_X + x * TILE_SIZE_X;
        }

        /// <summary>
        /// Tile row to screen y: row 2 gives 8 + 2 * 32 = 72.
        /// </summary>
        public static int ConvertY(int y)
        {
            return MAP_OFFSET_Y + y * TILE_SIZE_Y;
        }

        /// <summary>
        /// Writes the serialized map to levels/&lt;filename&gt;.cwl, replacing any existing file;
        /// exceptions reach the caller, which ConfirmEntry catches.
        /// </summary>
        public static void ExportMap(string filename)
        {
            FileStream fs = new FileStream("levels/" + filename + ".cwl", FileMode.Create);

            BinaryWriter fw = new BinaryWriter(fs);

            fw.Write(map.Serialize());

            fw.Close();
            fs.Close();

            // currentLevel is set before TakeScreenshot because the screenshot path is built from
            // it.
            currentLevel = filename;

            TakeScreenshot();
        }

        /// <summary>
        /// Returns false when the file is missing or when any step throws. The old map is cleared
        /// only after the file has been read, but if Deserialize throws, map is already the new,
        /// partly filled Map.
        /// </summary>
        public static bool LoadMap(string filename)
        {
            string path = "levels/" + filename + ".cwl";

            if (!File.Exists(path))
                return false;

            try
            {
                byte[] mapData;

                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryReader fr = new BinaryReader(fs);

                mapData = fr.ReadBytes((int)fs.Length);

                fr.Close();
                fs.Close();

                if (map != null)
                {
                    map.Nuke();
                }

                map = new Map();
                map.Deserialize(mapData);

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Clears the previous input, centers the message on x = 640 and switches to text entry
        /// input mode until HideTextBox restores Normal.
        /// </summary>
        public static void ShowTextBox(string message, TextEntryReason reason = TextEntryReason.None)
        {
            enteredText = "";
            textEntryReason = reason;
            textBoxMessage.text = message;
            textBoxMessage.SetX(640f - VBXSE.SpriteEngine.spriteFont.MeasureString(message).X / 2f);
            textBoxEnteredText.text = "";
            textBox.enabled = true;
            textBoxMessage.enabled = true;
            textBoxEnteredText.enabled = true;

            inputMode = InputMode.EnteringText;
        }

        public static void HideTextBox()
        {
            textBox.enabled = false;
            textBoxEnteredText.enabled = false;
            textBoxMessage.enabled = false;



            inputMode = InputMode.Normal;
        }

        /// <summary>
        /// Loads the file and then always enters play mode under that name, whatever LoadMap
        /// returns.
        /// </summary>
        public static void StartGameAtLevel(string levelname)
        {
            LoadMap(levelname);
            currentLevel = levelname;
            ChangeMode(GameMode.Playing);
        }

        /// <summary>
        /// Runs the leave step for the current mode, then sets currentMode, then runs the enter
        /// step for the new one. Moving between the board modes keeps the map and the shared board
        /// objects; moving to any other mode also runs LeaveFieldMode.
        /// </summary>
        public static void ChangeMode(GameMode newMode)
        {

            switch (currentMode)
            {
                case GameMode.Playing:

                    bool stopMusic = true;

                    // Do not stop music if we're transferring to the level select screen
                    if (newMode == GameMode.Playing)
                    {
                        stopMusic = false;
                    }

                    // From Playing to Playing, as Restart and loading a level in play mode do, the
                    // play objects are hidden and then rebuilt by EnterPlayMode.
                    LeavePlayMode(stopMusic);

                    switch (newMode)
                    {
                        case GameMode.Playing:
                            break;
                        case GameMode.MapEditor:
                            break;
                        case GameMode.Sandbox:
                            break;
                        default:
                            if (map != null)
                                LeaveFieldMode();
                            break;
                    }

                    break;
                case GameMode.Sandbox:

                    LeaveSandbox();

                    switch (newMode)
                    {
                        case GameMode.Playing:
                            break;
                        case GameMode.MapEditor:
                            break;
                        case GameMode.Sandbox:
                            break;
                        default:
                            if (map != null)
                                LeaveFieldMode();
                            break;
                    }

                    break;
                case GameMode.MapEditor:

                    MapEditor.LeaveMapEditMode();

                    switch (newMode)
                    {
                        case GameMode.Playing:
                            break;
                        case GameMode.MapEditor:
                            break;
                        case GameMode.Sandbox:
                            break;
                        default:
                            if (map != null)
                                LeaveFieldMode();
                            break;
                    }


                    break;
                case GameMode.MainMenu:

                    MainMenu.HideMainMenu();

                    break;
                case GameMode.LevelSelect:

                    LevelSelect.HideLevelSelect();

                    break;
                case GameMode.Tutorial:

                    LeaveTutorial();
                    Audio.StopMusic();

                    break;
            }


            // Set before the enter methods run, since EnterPlayMode and UpdateActionsText read
            // currentMode.
            currentMode = newMode;
            switch (newMode)
            {
                case GameMode.Playing:
                    EnterPlayMode();
                    break;
                case GameMode.Sandbox:
                    EnterSandbox();
                    break;
                case GameMode.MapEditor:
                    MapEditor.EnterMapEditMode();
                    break;
                case GameMode.MainMenu:
                    MainMenu.ShowMainMenu();
                    break;
                case GameMode.LevelSelect:
                    LevelSelect.ShowLevelSelect();
                    break;
                case GameMode.Tutorial:
                    EnterTutorial();
                    break;
            }
        }

        /// <summary>
        /// Acts on the typed text according to the reason given to ShowTextBox, then closes the box
        /// in every case.
        /// </summary>
        public static void ConfirmEntry()
        {
            switch (textEntryReason)
            {
                case TextEntryReason.Loading:

                    if (currentMode == GameMode.Playing)
                    {
                        // In play mode a load goes through ChangeMode, which resets actions,
                        // generation and selection.
                        StartGameAtLevel(enteredText);
                    }
                    else
                    {
                        // A loaded map becomes the level that play, a win and a restart name.
                        if (LoadMap(enteredText)) currentLevel = enteredText;
                        UpdateActionsText();
                    }

                    break;
                case TextEntryReason.Saving:

                    try
                    {
                        ExportMap(enteredText);
                    }
                    catch (Exception)
                    {
                        SetErrorText("Could not save the level.");
                    }
                    // Set whether or not the save succeeded.
                    currentLevel = enteredText;

                    break;
                case TextEntryReason.EnteringName:

                    ChangeLevelName(enteredText);

                    break;
                case TextEntryReason.NextMap:

                    // Only stored on the map; nothing here checks that a level with this name
                    // exists.
                    map.nextLevel = enteredText;

                    break;
            }

            HideTextBox();
        }

        public static void CancelEntry()
        {
            HideTextBox();
        }


        /// <summary>
        /// Starts on page 0; the audio call switches from action music with its three flags as
        /// written.
        /// </summary>
        public static void EnterTutorial()
        {
            tutorialSprite.enabled = true;
            tutorialState = 0;

            Audio.ToggleAction(false, true, false);
            UpdateTutorial();
        }

        /// <summary>
        /// Values 0 to 9 show the page with that index, and 10 or more returns to the main menu
        /// through ChangeMode, which also runs LeaveTutorial.
        /// </summary>
        public static void UpdateTutorial()
        {
            if (tutorialState > 9)
            {
                ChangeMode(GameMode.MainMenu);
            }
            else
            {
                tutorialSprite.currentImage = tutorialState;
            }
        }

        public static void LeaveTutorial()
        {
            tutorialSprite.enabled = false;
        }

        /// <summary>
        /// Reloads the level from its file on disk instead of resetting the map in memory.
        /// </summary>
        public static void Restart()
        {
            StartGameAtLevel(currentLevel);
        }

        /// <summary>
        /// Replaces the map with an empty default-size one and updates the name label and action
        /// counter to match it.
        /// </summary>
        public static void ClearMap()
        {
            map.Nuke();
            map = new Map(MAP_DEFAULT_WIDTH, MAP_DEFAULT_HEIGHT);
            ChangeLevelName(map.name);
            UpdateActionsText();
        }

        /// <summary>
        /// Only prepares a 1280 by 720 target and the output path; the image is captured and saved
        /// on later frames as the state moves through Rendering and Cropping.
        /// </summary>
        public static void TakeScreenshot()
        {
            // Setup the new target for drawing
            screenshotTarget = new RenderTarget2D(SpriteEngine.graphics.GraphicsDevice,1280,720);
            
            // Setup file name to save the damn thing
            takingScreenshotName = "levels/" + currentLevel + ".png";

            // Tell that we are now rendering the screenshot on the next frame
            screenShotState = ScreenShotState.Rendering;

        }

        /// <summary>
        /// Cuts the board area out of the captured frame, shrinks it four times and saves it as the
        /// level's PNG thumbnail, then resets the screenshot state.
        /// </summary>
        public static void CropScreenshot()
        {
            // Get our screenshot
            Texture2D srcTexture = screenshotTarget;

            // Crops the image to fit our uses, removing the top and left aside paddings

            Color[] orgData        = new Color[srcTexture.Width * srcTexture.Height];
            // GetData fills the flat array row by row, so the pixel at (x, y) sits at x + y *
            // Width; the target is disposed once its pixels are copied.
            srcTexture.GetData( orgData );
            screenshotTarget.Dispose();
            
            // 928 by 704 is the 29 by 22 tile board at 32 pixels per tile.
            Color[,] croppedData   = new Color[928, 704];
            
            for ( int i = 0; i < 928; i++ )
            {
                for ( int j = 0; j < 704; j++ )
                {
                    // Shifted by the board offset: pixel (0, 0) of the crop reads index 176 + 8 *
                    // 1280 = 10416. The crop ends at x 1104 and y 712, inside the 1280 by 720
                    // frame.
                    croppedData[i, j]               = orgData[i + MAP_OFFSET_X + (j + MAP_OFFSET_Y) * srcTexture.Width];
                }
            }

            // 928 / 4 = 232 and 704 / 4 = 176, so the thumbnail is 232 by 176.
            int thumbnailWidth  = croppedData.GetLength(0) / 4;
            int thumbnailHeight = croppedData.GetLength(1) / 4;

            Color[] thumbnailData = new Color[thumbnailWidth * thumbnailHeight];

            for ( int i = 0; i < thumbnailWidth; i++ )
            {
                for ( int j = 0; j < thumbnailHeight; j++ )
                {
                    // Takes every fourth pixel on each axis and flattens back to row-major order
                    // (index = x + y * width), the layout Texture2D.SetData expects for a
                    // 232-wide texture.
                    thumbnailData[i + j * thumbnailWidth] = croppedData[i * 4, j * 4];
                }
            }

            // Reset our target 2D
            srcTexture = new Texture2D(SpriteEngine.graphics.GraphicsDevice,thumbnailWidth,thumbnailHeight);
            srcTexture.SetData(thumbnailData);

            FileStream filestream = new FileStream(takingScreenshotName,FileMode.Create);
            srcTexture.SaveAsPng(filestream,thumbnailWidth,thumbnailHeight);
            filestream.Close();
            srcTexture.Dispose();

            // Clearing the state stops Update from cropping again on the next frame.
            takingScreenshotName = "";
            screenShotState = ScreenShotState.None;
        }

        /// <summary>
        /// Does nothing when there is no map. Otherwise it stores the name and centers the label on
        /// x = 86 at scale 0.7.
        /// </summary>
        public static void ChangeLevelName(string newName)
        {
            if (map != null)
            {
                map.name = newName;
                levelNameText.text = newName;
                levelNameText.SetX(Convert.ToInt32(TEXT_LEVELNAME_X - SpriteEngine.spriteFont.MeasureString(newName).X*TEXT_LEVELNAME_SCALE / 2));
            }
        }

        /// <summary>
        /// Centered the same way as the level name, around x = 86 at scale 0.7.
        /// </summary>
        public static void UpdateGenerationText()
        {
            generationText.text = "Generation: " + currentGeneration;
            generationText.SetX(Convert.ToInt32(TEXT_GENERATION_X - SpriteEngine.spriteFont.MeasureString(generationText.text).X*TEXT_GENERATION_SCALE / 2));
        }

        /// <summary>
        /// Keeps the lowest move count for each level: with 4 stored, 3 replaces it and saves the
        /// file, while 4 or 5 keeps the old entry and nothing is saved. The score is submitted
        /// online on every call.
        /// </summary>
        public static void RegisterCleared(string name, int moves)
        {
            if(clearedLevels.ContainsKey(name))
            {
                if(clearedLevels[name] > moves)
                    clearedLevels.Remove(name);
            }
            if(!clearedLevels.ContainsKey(name))
            {
                clearedLevels.Add(name,moves);
                SaveClearFile();
            }
            OnlineHighScores.SubmitScore(name,moves);

        }

        /// <summary>
        /// Each line is read as name,moves. Lines that do not split into exactly two parts are
        /// skipped, but a non-numeric count or a repeated name throws, because no exception is
        /// caught here.
        /// </summary>
        public static void LoadClearFile()
        {
            if(File.Exists("cwsave.dat"))
            {
                string line;
                string[] parsed;
                StreamReader sr = new StreamReader("cwsave.dat");
                
                while(!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    parsed = line.Split(new string[] { "," }, StringSplitOptions.None);
                    if(parsed.Length == 2)
                    {
                        clearedLevels.Add(parsed[0],Convert.ToInt32(parsed[1]));
                    }
                }
                
                sr.Close();
            }
        }

        /// <summary>
        /// Rewrites the whole file from the dictionary each time; a write failure is shown as red
        /// error text instead of being thrown.
        /// </summary>
        public static void SaveClearFile()
        {
            try
            {
                StreamWriter sw = new StreamWriter("cwsave.dat");

                foreach(KeyValuePair<string,int> kvp in clearedLevels)
                {
                    sw.WriteLine(kvp.Key + "," + kvp.Value);
                }
                sw.Close();
            }
            catch(Exception)
            {
                SetErrorText("Could not save cleared levels.");
            }
        }


        /// <summary>
        /// Centers the message on x = 640 and shows it.
        /// </summary>
        public static void SetErrorText(string message)
        {
            errorGText.text = message;
            errorGText.SetX(640f - VBXSE.SpriteEngine.spriteFont.MeasureString(message).X / 2f);
            errorGText.enabled = true;
        }




    }



}
