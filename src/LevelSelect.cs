using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VBXSE;

using System;
using System.IO;
using System.Collections.Generic;

namespace CellularWarfare
{
    public static class LevelSelect
    {

        /// The first level button will be at (X, Y)
        public const int LEVEL_START_X = 150;
        public const int LEVEL_START_Y = 100;
        /// Each subsequent level button will be offset from the start buy this much
        public const int LEVEL_OFFSET_X = 300;
        public const int LEVEL_OFFSET_Y = 250;
        public const int MOVETEXT_OFFSET_Y = 120;
        public const int RECORDTEXT_OFFSET_Y = 145;
        public const int BUTTON_UP_X = 10;
        public const int BUTTON_UP_Y = 101;
        public const int BUTTON_DOWN_X = 10;
        public const int BUTTON_DOWN_Y = 537;

        //>>>>>>>>>>>
        //<DATASTORE>

        /// A list of all loaded level data
        public static List<LevelData> loadedLevels = new List<LevelData>();

        /// Sprite graphics of the level buttons
        public static List<Sprite> levelButtons = new List<Sprite>();
        /// Level name texts on the level buttons
        public static List<GText> levelTexts = new List<GText>();
        /// Sprite graphics of the packaged-in level images
        public static List<Sprite> levelImages = new List<Sprite>();
        /// Sprite graphics showing which levels have been cleared
        public static List<Sprite> clearOverlays = new List<Sprite>();
        /// Texts showing move count overlays on levels that have been cleared
        public static List<GText> movesOverlays = new List<GText>();
        /// Texts showing world record overlays on levels that have records
        public static List<GText> worldRecords = new List<GText>();

        /// Sprite for the up arrow button
        public static Sprite upButton = null;
        /// Sprite for the down arrow button
        public static Sprite downButton = null;

        /// The current scroll position in pixels
        public static int currentScroll = 0;

        //</DATASTORE>
        //<<<<<<<<<<<

        //>>>>>>>>>>>
        //<FUNCTIONS>

        /// <summary>
        /// Show the level select menu.
        /// </summary>
        public static void ShowLevelSelect()
        {
            // Make the main menu background appear first
            Main.mainMenuSprite.enabled = true;
            // Load level list
            LoadLevelData();
            // Create global level selection menu
            ShowLevels();
            // The scroll buttons
            downButton = SpriteEngine.CreateMultiSprite(new string[] { "button_down", "button_down_highlight" }, BUTTON_DOWN_X, BUTTON_DOWN_Y);
            // The arrow buttons are created after the level buttons and do not move when Scroll
            // runs, so they stay fixed on screen.
            upButton = SpriteEngine.CreateMultiSprite(new string[] { "button_up", "button_up_highlight" }, BUTTON_UP_X, BUTTON_UP_Y);
            // Show the return button
            Main.returnButton.enabled = true;
            // Setup music
            Audio.ToggleAction(false, false, true);
            // At the top of the list...
            currentScroll = 0;
        }

        /// <summary>
        /// Hide the level select menu.
        /// </summary>
        public static void HideLevelSelect()
        {
            // Erase level buttons
            for (int i = 0; i < levelButtons.Count; i++)
            {
                // Each entry is erased from the sprite engine before the lists are cleared.
                // Otherwise the objects would stay on screen with no reference to them.
                if (levelButtons[i] != null) SpriteEngine.EraseGObject(levelButtons[i]);
                levelButtons[i] = null;
            }
            // Erase text buttons
            for (int i = 0; i < levelTexts.Count; i++)
            {
                if (levelTexts[i] != null) SpriteEngine.EraseGObject(levelTexts[i]);
                levelTexts[i] = null;
            }
            // Erase level images
            for (int i = 0; i < levelImages.Count; i++)
            {
                if (levelImages[i] != null) SpriteEngine.EraseGObject(levelImages[i]);
                levelImages[i] = null;
            }
            // Erase clear marks
            for (int i = 0; i < clearOverlays.Count; i++)
            {
                if (clearOverlays[i] != null) SpriteEngine.EraseGObject(clearOverlays[i]);
                clearOverlays[i] = null;
            }
            // Erase move count texts
            for (int i = 0; i < movesOverlays.Count; i++)
            {
                if (movesOverlays[i] != null) SpriteEngine.EraseGObject(movesOverlays[i]);
                movesOverlays[i] = null;
            }
            // Erase world records
            for (int i = 0; i < worldRecords.Count; i++)
            {
                if (worldRecords[i] != null) SpriteEngine.EraseGObject(worldRecords[i]);
                worldRecords[i] = null;
            }
            // Wipe level buttons list
            levelButtons.Clear();
            // Wipe level text list
            levelTexts.Clear();
            // Wipe level image list
            levelImages.Clear();
            // Wipe clear overlay list
            clearOverlays.Clear();
            // Wipe the move count list
            movesOverlays.Clear();
            // Wipe the world record list
            worldRecords.Clear();
            // Erase the arrow buttons
            if (downButton != null) SpriteEngine.EraseGObject(downButton);
            // These fields are set to null so that a later hide will not erase the arrow buttons
            // twice.
            downButton = null;
            if (upButton != null) SpriteEngine.EraseGObject(upButton);
            upButton = null;
            // Hide the main menu backgorund
            Main.mainMenuSprite.enabled = false;
            // Wipe the level data list
            NukeLevelData();
            // Hide the return button and clear the error text
            Main.returnButton.enabled = false;
            // An empty string clears any world record error left over from ShowLevels.
            Main.SetErrorText("");
        }

        /// <summary>
        /// Clear out all loaded level data.
        /// </summary>
        public static void NukeLevelData()
        {
            loadedLevels.Clear();
        }

        /// <summary>
        /// Loads and sorts the level data for all levels.
        /// </summary>
        public static void LoadLevelData()
        {
            // Clearing first means repeated calls do not stack duplicate levels.
            NukeLevelData();
            // Scan the levels directory
            DirectoryInfo dir = new DirectoryInfo("levels");
            FileInfo[] files = dir.GetFiles("*.cwl");

            // The two lists keep the order GetFiles returned within each group. Only the
            // underscore split is imposed.
            List<FileInfo> leftovers = new List<FileInfo>();
            List<FileInfo> underscores = new List<FileInfo>();
            // First, we split the files by their underscore prefix
            for (int i = 0; i < files.Length; i++)
                if (files[i].Name.StartsWith("_")) underscores.Add(files[i]);
                else leftovers.Add(files[i]);

            // Puts the underscore-prefixed levels at the front
            int k = 0;
            // Writing back into files is safe because the two lists together hold exactly
            // files.Length entries.
            for (int i = 0; i < underscores.Count; i++)
            {
                files[k] = underscores[i];
                k++;
            }

            // Puts the remaining levels at the end
            for (int i = 0; i < leftovers.Count; i++)
            {
                files[k] = leftovers[i];
                k++;
            }

            // A file that fails the header or version check, or that ends early, is skipped
            // silently. Its index is then missing from loadedLevels, so buttons are numbered by
            // successful loads, not by file.
            for (int i = 0; i < files.Length; i++)
            {
                FileStream fs = null;
                try
                {
                    // Open the binary reader
                    fs = new FileStream(files[i].FullName, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);
                    // Start a new level data structure
                    LevelData ld = new LevelData();
                    // Get the filename
                    ld.filename = files[i].Name.Substring(0, files[i].Name.Length - 4);
                    // Do we have a valid file?
                    Exception e = new Exception("Incorrect header!");
                    // The header is fifteen fixed ASCII letters followed by a version byte. Any
                    // mismatch throws, and the catch below drops the file.
                    if (br.ReadByte() != 'C') throw e;
                    if (br.ReadByte() != 'E') throw e;
                    if (br.ReadByte() != 'L') throw e;
                    if (br.ReadByte() != 'L') throw e;
                    if (br.ReadByte() != 'U') throw e;
                    if (br.ReadByte() != 'L') throw e;
                    if (br.ReadByte() != 'A') throw e;
                    if (br.ReadByte() != 'R') throw e;
                    if (br.ReadByte() != 'W') throw e;
                    if (br.ReadByte() != 'A') throw e;
                    if (br.ReadByte() != 'R') throw e;
                    if (br.ReadByte() != 'F') throw e;
                    if (br.ReadByte() != 'A') throw e;
                    if (br.ReadByte() != 'R') throw e;
                    if (br.ReadByte() != 'E') throw e;
                    // Only version 1 is accepted. A newer format is rejected rather than read with
                    // the old layout.
                    if (br.ReadByte() != 0x01) throw new Exception("Version mismatch!");
                    // Now we read the level data in
                    br.ReadByte();
                    br.ReadByte();
                    // The length is a single byte, so level names are at most 255 ASCII
                    // characters.
                    int length = br.ReadByte();
                    ld.name = System.Text.ASCIIEncoding.ASCII.GetString(br.ReadBytes(length));
                    // Add this level data to the level list
                    loadedLevels.Add(ld);

                    // The stream is closed only on the success path. A failure is handled by the
                    // catch below.
                    br.Close();
                    fs.Close();
                }
                catch (Exception)
                {
                    // Closing here releases the file handle when a read throws, so a bad file does
                    // not stay locked.
                    if (fs != null)
                    {
                        try
                        {
                            fs.Close();
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Show a list of all level buttons
        /// </summary>
        public static void ShowLevels()
        {
            // Loop through all level data in the level data list
            for (int i = 0; i < loadedLevels.Count; i++)
            {
                LevelData ld = loadedLevels[i];
                // Figure out the x and y that the button will be on
                int row = Convert.ToInt32(Math.Floor(i / 3f));
                int column = i - (row * 3);
                int button_x = LEVEL_START_X + (LEVEL_OFFSET_X * column);
                int button_y = LEVEL_START_Y + (LEVEL_OFFSET_Y * row);

                // Create a sprite button
                Sprite sprite_button = SpriteEngine.CreateMultiSprite(
                    new string[] { "button_level", "button_level_highlight" },
                    button_x,
                    button_y
                );

                // Add it to the list
                levelButtons.Add(sprite_button);

                // Create the text item
                GText text_name = SpriteEngine.CreateGText(
                    ld.name,
                    Convert.ToInt32(button_x + 119 - SpriteEngine.spriteFont.MeasureString(ld.name).X / 2f),
                    button_y + 180
                );

                // Add it to the list
                levelTexts.Add(text_name);

                // -->> Add image <<--

                // Read from the levels folder if there is a png matching the filename
                try
                {
                    // The preview is optional. A missing or unreadable png leaves no image, and
                    // levelImages then holds fewer entries than levelButtons.
                    string filename = "levels/" + ld.filename + ".png";
                    if (File.Exists(filename))
                    {
                        // Create the filestream
                        using FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                        // Create the sprite
                        Sprite sprite_img = SpriteEngine.CreateSprite(
                            Texture2D.FromStream(
                                SpriteEngine.graphics.GraphicsDevice,
                                fs),
                            button_x + 3,
                            button_y + 3
                        );
                        // Negative depths layer the image, the clear mark and the texts in a fixed
                        // order relative to the button. Changing one depth can hide another layer.
                        sprite_img.depth = -1f;
                        // Add to level images list
                        levelImages.Add(sprite_img);
                        // Destroy the filestream
                        fs.Close();
                    }
                }
                catch (Exception)
                {
                }

                // -->> Add clear mark <<--

                // If the level has been cleared
                if (Main.clearedLevels.ContainsKey(ld.filename))
                {
                    // Add clear mark
                    Sprite sprite_clear = SpriteEngine.CreateSprite(
                        "button_level_clearoverlay",
                        button_x,
                        button_y
                    );
                    sprite_clear.depth = -2f;
                    // Add it to the list
                    clearOverlays.Add(sprite_clear);

                    // -->> Add move count text <<--

                    // Figure out how many moves they made
                    int moves = Main.clearedLevels[ld.filename];
                    // Singular wording is used only for exactly one move.
                    string movesText = moves + " moves";
                    if (moves == 1) movesText = moves + " move";
                    // Determine the x pos
                    int movesTextX = Convert.ToInt32(button_x + sprite_clear.GetImage().Width / 2f - SpriteEngine.spriteFont.MeasureString(movesText).X / 2f);
                    // Add text
                    GText text_moves = SpriteEngine.CreateGText(
                        movesText,
                        movesTextX,
                        button_y + MOVETEXT_OFFSET_Y
                    );
                    text_moves.depth = -3f;
                    // Add it to the list
                    movesOverlays.Add(text_moves);
                }
                // Attempt to retrieve world record
                try
                {
                    // A return of -1 means there is no record, and no text is created for it.
                    int score = OnlineHighScores.GetScore(ld.filename);

                    // If a score was retrieved, add an overlay text
                    if (score != -1)
                    {
                        // Add text
                        string record = "World record: " + score;
                        // Determine the x pos
                        int recordX = Convert.ToInt32(button_x + sprite_button.GetImage().Width / 2f - SpriteEngine.spriteFont.MeasureString(record).X / 2f);
                        // Create obj
                        GText text_record = SpriteEngine.CreateGText(
                            record,
                            recordX,
                            button_y + RECORDTEXT_OFFSET_Y
                        );
                        text_record.depth = -3f;
                        // Add it to the list
                        worldRecords.Add(text_record);
                    }
                }
                catch (Exception)
                {
                    // A lookup failure on any level sets the same message, and the remaining
                    // levels are still processed.
                    Main.SetErrorText("Error while retrieving world records.");
                }
            }
        }

        /// <summary>
        /// Scroll the level select screen up and down.
        /// </summary>
        /// <param name="amount">The amount of pixels to scroll by. Positive scrolls up, negative scrolls down.</param>
        public static void Scroll(int amount)
        {
            int finalpos = currentScroll + amount;
            // The bottom limit follows the number of complete rows. Eight buttons give 2 full
            // rows, so max = 100 + (2 - 1.65) * 250 = 187.5, which Convert.ToInt32 rounds to 188
            // pixels of downward travel. Fewer than six buttons would give a negative max, which
            // would move the list on every call, so it is held at zero.
            int max = Math.Max(0, Convert.ToInt32(LEVEL_START_Y + (Math.Floor(levelButtons.Count / 3f) - 1.65f) * LEVEL_OFFSET_Y));
            // Scrolling never goes above the starting layout, so currentScroll stays at or below
            // zero.
            if (finalpos > 0)
            {
                // if we're scrolling too far up
                amount = -currentScroll;
            }
            else if (finalpos < -max)
            {
                // if we're scrolling too far down
                amount = -max - currentScroll;
            }
            // Scroll everything
            for (int i = 0; i < levelButtons.Count; i++)
                levelButtons[i].SetY(levelButtons[i].position.Y + amount);
            // Only the image, clear mark, move text and record lists are null-checked. The button
            // and name lists are filled for every level.
            for (int i = 0; i < levelTexts.Count; i++)
                levelTexts[i].SetY(levelTexts[i].position.Y + amount);
            for (int i = 0; i < levelImages.Count; i++)
                if (levelImages[i] != null) levelImages[i].SetY(levelImages[i].position.Y + amount);
            for (int i = 0; i < clearOverlays.Count; i++)
                if (clearOverlays[i] != null) clearOverlays[i].SetY(clearOverlays[i].position.Y + amount);
            for (int i = 0; i < movesOverlays.Count; i++)
                if (movesOverlays[i] != null) movesOverlays[i].SetY(movesOverlays[i].position.Y + amount);
            for (int i = 0; i < worldRecords.Count; i++)
                if (worldRecords[i] != null) worldRecords[i].SetY(worldRecords[i].position.Y + amount);
            // The clamped amount is stored, so currentScroll always matches the applied offset.
            currentScroll = currentScroll + amount;
        }
        //</FUNCTIONS>
        //<<<<<<<<<<<
    }
}
