/*
 * Polls the mouse and keyboard once per frame, keeps the previous and current snapshot of each,
 * and turns the changes between them into game actions. Update shifts the snapshots, moves the
 * cursor sprite, converts the pointer to a map cell, then branches on Main.inputMode and
 * Main.currentMode and calls into Main, MapEditor, LevelSelect and SpriteEngine. MouseClicked,
 * MouseRightClicked and KeyPressed compare the two snapshots, so they give per-frame answers only
 * after Update has shifted them, and each reports a press on one frame only. HoverButton also
 * changes a button sprite's shown image as a side effect. While text is being entered, all other
 * handling is skipped and GetTextEntry edits Main.enteredText one keystroke at a time.
 */
using System;
using VBXSE;
using Microsoft.Xna.Framework.Input;

namespace CellularWarfare
{
    public static class Input
    {
        #region "Variables"

        /// <summary>
        /// Old and new start from the same snapshot, so the first Update compares against a real
        /// starting state rather than default values, and a button already held when the type
        /// initialises does not count as a fresh click.
        /// </summary>
        private static MouseState oldMouseState = Mouse.GetState();//The state of the mouse last update
        private static MouseState newMouseState = Mouse.GetState();//The state of the mouse this update
        private static KeyboardState oldKeyboardState = Keyboard.GetState();//The state of the keyboard last update
        private static KeyboardState newKeyboardState = Keyboard.GetState();//The state of the keyboard this update

        #endregion

        //Update input
        //---------------------------------------------------------------
        /// <summary>
        /// Updates information about what inputs and buttons were made.
        /// </summary>
        /// <param name="milliseconds">The milliseconds since the last update.</param>
        public static void Update(float milliseconds)
        {
            //Update mouse status
            oldMouseState = newMouseState;
            // The copy into the old field must happen before the new poll; if the two steps were
            // swapped, old and new would be identical and every edge query below would return
            // false.
            newMouseState = Mouse.GetState();
            oldKeyboardState = newKeyboardState;
            newKeyboardState = Keyboard.GetState();

            //Get the mouse pixel position
            int mouseX = newMouseState.X;
            int mouseY = newMouseState.Y;
            // The cursor sprite is placed at the raw window pixel position; no scaling or map
            // offset is applied here.
            Main.cursor.position.X = mouseX;
            Main.cursor.position.Y = mouseY;

            //Convert to map cell position
            int mapPosX = Convert.ToInt32(Math.Floor((mouseX - Main.MAP_OFFSET_X) / (float)Main.TILE_SIZE_X));
            // Dividing as float and flooring keeps positions left of or above the map negative
            // instead of rounding them into cell 0. For instance, with an offset of 100 and a tile
            // width of 32, mouse x 164 gives (164 - 100) / 32 = 2, while mouse x 90 gives -10 / 32
            // = -0.3125, which floors to -1 and so fails the bounds check; integer division would
            // give 0 there.
            int mapPosY = Convert.ToInt32(Math.Floor((mouseY - Main.MAP_OFFSET_Y) / (float)Main.TILE_SIZE_Y));

            //Handle keyboard and mouse input
            //---------------------------------------------------------------

            //Handle different input modes
            switch (Main.inputMode)
            {
            // In normal mode the per-mode handler runs first, then the shortcuts after the inner
            // switch run for every game mode.
            case InputMode.Normal:
                {
                    //Handle different game modes
                    switch (Main.currentMode)
                    {
                    // Playing and Sandbox share one handler: cell toggling, the play button and
                    // the retry button.
                    case GameMode.Playing:
                    case GameMode.Sandbox:
                        {
                            // Before the game ends, clicks act on the map and simulation; after it
                            // ends, a click anywhere that is not on the return or retry button
                            // moves on to the next level or back to level select.
                            if (!Main.gameFinished)
                            {
                                if (Main.map.IsInBounds(mapPosX, mapPosY))
                                {
                                    // MouseClicked is true only on the frame the button goes down,
                                    // so holding the button over a cell toggles it once, not every
                                    // frame.
                                    if (MouseClicked()) Main.ToggleCell(mapPosX, mapPosY);
                                }

                                if (Main.simulationRunning)
                                {
                                    // The play button sprite uses images 3 and 2 (hover, idle)
                                    // while the simulation runs and 1 and 0 while it is stopped,
                                    // so the same button shows a different face in each state.
                                    if (HoverButton(Main.playButton, 3, 2))
                                    {
                                        if (MouseClicked()) Main.StopSimulation(true);
                                    }
                                }
                                else
                                {
                                    if (HoverButton(Main.playButton, 1, 0))
                                    {
                                        if (MouseClicked()) Main.StartSimulation();
                                    }
                                }

                                // Space toggles the simulation wherever the pointer is.
                                if (KeyPressed(Keys.Space)) Main.ToggleSimulation();
                            }
                            else
                            {
                                // The || short-circuits, so when the return button is hovered the
                                // retry button's image is not updated here; it is updated again by
                                // the retry check further down in the same frame.
                                if (!(HoverButton(Main.returnButton) || HoverButton(Main.retryButton)))
                                {
                                    if (MouseClicked())
                                    {
                                        // An empty nextLevel means there is no follow-on level,
                                        // and the player is sent to the level select screen
                                        // instead.
                                        if (Main.map.nextLevel != "")
                                        {
                                            Main.StartGameAtLevel(Main.map.nextLevel);
                                        }
                                        else
                                        {
                                            Main.ChangeMode(GameMode.LevelSelect);
                                        }
                                    }
                                }
                            }

                            // The retry button is checked whether or not the game has finished.
                            if (HoverButton(Main.retryButton))
                            {
                                if (MouseClicked()) Main.Restart();
                            }
                        }
                        break;

                    case GameMode.MapEditor:
                        {
                            // Painting checks that the cell is inside the map, so dragging off the
                            // edge places nothing.
                            if (Main.map.IsInBounds(mapPosX, mapPosY))
                            {
                                // This tests the held button state rather than a click edge, so
                                // holding the button and dragging paints every cell the pointer
                                // passes over in successive frames.
                                if (newMouseState.LeftButton == ButtonState.Pressed)
                                {
                                    MapEditor.PlaceEditorTile(mapPosX, mapPosY);
                                }
                            }

                            if (MouseRightClicked())
                            {
                                // A right click steps forward one tile type, the same as the next
                                // button.
                                MapEditor.ToggleEditorTile(1);
                            }

                            if (KeyPressed(Keys.OemPlus) || KeyPressed(Keys.Add))
                            {
                                //Increase allowed actions
                                Main.map.numberOfAllowedActions += 1;
                                // Wraps upward past 99: 99 becomes 100, then 0, keeping the count
                                // in 0 to 99 as long as it started in that range.
                                if (Main.map.numberOfAllowedActions > 99) Main.map.numberOfAllowedActions = 0;
                                // The on-screen count is refreshed after every change, so the text
                                // never shows a stale value.
                                MapEditor.UpdateActionsText();
                            }

                            if (KeyPressed(Keys.OemMinus) || KeyPressed(Keys.Subtract))
                            {
                                //Decrease allowed actions
                                Main.map.numberOfAllowedActions -= 1;
                                // Wraps downward past 0: 0 becomes -1, then 99.
                                if (Main.map.numberOfAllowedActions < 0) Main.map.numberOfAllowedActions = 99;
                                MapEditor.UpdateActionsText();
                            }

                            //Show textbox if the 'N' key is pressed
                            if (KeyPressed(Keys.N)) Main.ShowTextBox("What is the name of your level?", TextEntryReason.EnteringName);

                            //Show textbox for the next level if the 'X' key is pressed
                            if (KeyPressed(Keys.X)) Main.ShowTextBox("Enter the name of the next level:", TextEntryReason.NextMap);

                            //If save button is pressed
                            if (HoverButton(MapEditor.saveButton))
                            {
                                // The TextEntryReason passed with each prompt is the value that
                                // GetTextEntry later checks through Main.textEntryReason when
                                // Enter is pressed.
                                if (MouseClicked()) Main.ShowTextBox("Enter the name to save as:", TextEntryReason.Saving);
                            }

                            //If load button is pressed
                            if (HoverButton(MapEditor.loadButton))
                            {
                                if (MouseClicked()) Main.ShowTextBox("Enter the name of the level to load:", TextEntryReason.Loading);
                            }

                            //If name button is pressed
                            if (HoverButton(MapEditor.nameButton))
                            {
                                if (MouseClicked()) Main.ShowTextBox("What is the name of your level?", TextEntryReason.EnteringName);
                            }

                            //If previous item button is pressed
                            if (HoverButton(MapEditor.previousButton))
                            {
                                // -1 steps back through the tile types, the opposite of the next
                                // button and right click.
                                if (MouseClicked()) MapEditor.ToggleEditorTile(-1);
                            }

                            //If next item button is pressed
                            if (HoverButton(MapEditor.nextButton))
                            {
                                if (MouseClicked()) MapEditor.ToggleEditorTile(1);
                            }

                            //If the '-' button is pressed
                            if (HoverButton(MapEditor.minusButton))
                            {
                                if (MouseClicked())
                                {
                                    //Decrease allowed actions
                                    Main.map.numberOfAllowedActions -= 1;
                                    // Same wrap as the minus key: going below 0 gives 99.
                                    if (Main.map.numberOfAllowedActions < 0) Main.map.numberOfAllowedActions = 99;
                                    MapEditor.UpdateActionsText();
                                }
                            }

                            //If the '+' button is pressed
                            if (HoverButton(MapEditor.plusButton))
                            {
                                if (MouseClicked())
                                {
                                    //Increase allowed actions
                                    Main.map.numberOfAllowedActions += 1;
                                    // Same wrap as the plus key: going above 99 gives 0.
                                    if (Main.map.numberOfAllowedActions > 99) Main.map.numberOfAllowedActions = 0;
                                    MapEditor.UpdateActionsText();
                                }
                            }

                            //Update mouse text
                            MapEditor.coordinateText.text = "(" + mapPosX + ", " + mapPosY + ")";
                        }
                        break;

                    case GameMode.MainMenu:
                        {
                            // Every menu button is tested on every frame, which also resets each
                            // button that is not hovered to its idle image 0.
                            if (HoverButton(MainMenu.levelSelectButton))
                            {
                                if (MouseClicked()) Main.ChangeMode(GameMode.LevelSelect);
                            }
                            if (HoverButton(MainMenu.mapEditButton))
                            {
                                if (MouseClicked()) Main.ChangeMode(GameMode.MapEditor);
                            }
                            if (HoverButton(MainMenu.sandboxButton))
                            {
                                if (MouseClicked()) Main.ChangeMode(GameMode.Sandbox);
                            }
                            if (HoverButton(MainMenu.helpButton))
                            {
                                if (MouseClicked()) Main.ChangeMode(GameMode.Tutorial);
                            }
                            if (HoverButton(MainMenu.exitButton))
                            {
                                // Environment.Exit ends the process at once with exit code 0,
                                // without returning to the game loop.
                                if (MouseClicked()) Environment.Exit(0);
                            }
                        }
                        break;

                    case GameMode.LevelSelect:
                        {
                            //Load level if button is presssed
                            if (LevelSelect.levelButtons != null)
                            {
                                // The index i links a button to loadedLevels[i], so the two lists
                                // must stay in the same order, and loadedLevels must have at least
                                // as many entries as levelButtons.
                                for (int i = 0; i < LevelSelect.levelButtons.Count; i += 1)
                                {
                                    Sprite levelButton = LevelSelect.levelButtons[i];

                                    // Null entries are skipped without removing them, so later
                                    // buttons keep their matching level index.
                                    if (levelButton != null)
                                    {
                                        if (HoverButton(levelButton))
                                        {
                                            if (MouseClicked())
                                            {
                                                //Load the level
                                                Main.StartGameAtLevel(LevelSelect.loadedLevels[i].filename);
                                            }
                                        }
                                    }
                                }
                            }

                            //Scrolling with mouse wheel
                            int actualScroll = newMouseState.ScrollWheelValue - oldMouseState.ScrollWheelValue;
                            // ScrollWheelValue is a running total, so the difference gives only
                            // this frame's wheel movement; it is positive when the wheel rolls
                            // away from the user, matching the +150 used for scrolling up below,
                            // and a zero delta is still passed on every frame.
                            LevelSelect.Scroll(actualScroll);

                            //Scroll down if key is pressed
                            if (KeyPressed(Keys.Down) || KeyPressed(Keys.PageDown)) LevelSelect.Scroll(-150);

                            //Scroll up if key is pressed
                            if (KeyPressed(Keys.Up) || KeyPressed(Keys.PageUp)) LevelSelect.Scroll(150);

                            //Use buttons on select screen
                            if (HoverButton(LevelSelect.downButton)) if (MouseClicked()) LevelSelect.Scroll(-150);
                            // The nested ifs work the same as &&: the hover check runs first and
                            // updates the button image even when there is no click.
                            if (HoverButton(LevelSelect.upButton)) if (MouseClicked()) LevelSelect.Scroll(150);
                        }
                        break;

                    case GameMode.Tutorial:
                        {
                            // A click anywhere moves the tutorial forward one step, and
                            // UpdateTutorial is called after the counter changes so it sees the
                            // new step.
                            if (MouseClicked())
                            {
                                Main.tutorialState += 1;
                                Main.UpdateTutorial();
                            }
                        }
                        break;
                    }

                    //Return to main menu if 'return' button pressed
                    if (Main.currentMode != GameMode.MainMenu)
                    {
                        // This runs after the mode switch, so currentMode here may already be a
                        // mode that a handler switched to earlier in this same frame.
                        if (HoverButton(Main.returnButton))
                        {
                            if (MouseClicked()) Main.ChangeMode(GameMode.MainMenu);
                        }
                    }

                    //Toggle fullscreen if 'Alt+Enter' or 'F' is pressed
                    if (KeyPressed(Keys.F)) SpriteEngine.ToggleFullscreen();
                    // F toggles fullscreen on its own; Enter does so only while either Alt key is
                    // held, and Alt uses the held state, so it can be pressed before Enter.
                    if (KeyPressed(Keys.Enter) && (newKeyboardState.IsKeyDown(Keys.LeftAlt) || newKeyboardState.IsKeyDown(Keys.RightAlt))) SpriteEngine.ToggleFullscreen();

                    //Save map if 'S' is pressed
                    if (KeyPressed(Keys.S) && Main.currentMode == GameMode.MapEditor) Main.ShowTextBox("Enter the name to save as:", TextEntryReason.Saving);

                    //Load map if 'L' pressed
                    else if (KeyPressed(Keys.L)) Main.ShowTextBox("Enter the name of the level to load:", TextEntryReason.Loading);

                    //Clear map if 'C' (in map edit mode)
                    else if (KeyPressed(Keys.C) && Main.currentMode == GameMode.MapEditor)
                    {
                        // C clears the map only in the editor. Save, load, clear and restart form
                        // one else-if chain, so at most one of them fires per frame; S pressed
                        // outside the editor falls through to the other checks, and L opens the
                        // load prompt in any mode.
                        Main.ClearMap();
                    }

                    //Restart game if 'R' (while playing)
                    else if (KeyPressed(Keys.R) && Main.currentMode == GameMode.Playing)
                    {
                        // R restarts only in Playing mode, not in Sandbox.
                        Main.Restart();
                    }

                    //Toggle map edit mode
                    if (KeyPressed(Keys.M))
                    {
                        // M switches from the editor to Playing; from any other mode, including
                        // the main menu, it goes to the editor.
                        if (Main.currentMode == GameMode.MapEditor)
                        {
                            Main.ChangeMode(GameMode.Playing);
                        }
                        else
                        {
                            Main.ChangeMode(GameMode.MapEditor);
                        }
                    }

                    //Show/Hide fate markers
                    if (KeyPressed(Keys.U))
                    {
                        // A non-empty fateMarkers list counts as the markers being shown, so U
                        // hides them when any exist and shows them otherwise.
                        if (Main.fateMarkers.Count > 0)
                        {
                            Main.HideFateMarkers();
                        }
                        else Main.ShowFateMarkers();
                    }
                }
                break;

                //Entering text
                //---------------------------------------------------------------
            case InputMode.EnteringText:
                {
                    // Text entry replaces all other handling for the frame, and the returned
                    // string is written back to Main.enteredText.
                    Main.enteredText = GetTextEntry(Main.enteredText);
                }
                break;
            }
        }

        /// <summary>
        /// Gets keys pressed to enter text into a specific string.
        /// </summary>
        /// <param name="inputString">The string to enter the text into.</param>
        /// <returns>The same string, if successful, with a character added to the end.</returns>
        public static string GetTextEntry(string inputString)
        {
            // Input is capped at 50 characters; at the cap only Back, Enter and Escape still work.
            // Each branch below returns right after adding a character, so at most one character
            // is added per call, the first matching key in this order wins when several are
            // pressed together, and that frame's Back, Enter and Escape presses are not handled.
            if (inputString.Length < 50)
            {
                // Shift uses the held state. With Shift down only capital letters are accepted;
                // digits, space and minus are ignored.
                if (newKeyboardState.IsKeyDown(Keys.LeftShift) || newKeyboardState.IsKeyDown(Keys.RightShift))
                {
                    // += changes only the local copy; the new string reaches the caller through
                    // the return value.
                    if (KeyPressed(Keys.A)) return inputString += "A";
                    if (KeyPressed(Keys.B)) return inputString += "B";
                    if (KeyPressed(Keys.C)) return inputString += "C";
                    if (KeyPressed(Keys.D)) return inputString += "D";
                    if (KeyPressed(Keys.E)) return inputString += "E";
                    if (KeyPressed(Keys.F)) return inputString += "F";
                    if (KeyPressed(Keys.G)) return inputString += "G";
                    if (KeyPressed(Keys.H)) return inputString += "H";
                    if (KeyPressed(Keys.I)) return inputString += "I";
                    if (KeyPressed(Keys.J)) return inputString += "J";
                    if (KeyPressed(Keys.K)) return inputString += "K";
                    if (KeyPressed(Keys.L)) return inputString += "L";
                    if (KeyPressed(Keys.M)) return inputString += "M";
                    if (KeyPressed(Keys.N)) return inputString += "N";
                    if (KeyPressed(Keys.O)) return inputString += "O";
                    if (KeyPressed(Keys.P)) return inputString += "P";
                    if (KeyPressed(Keys.Q)) return inputString += "Q";
                    if (KeyPressed(Keys.R)) return inputString += "R";
                    if (KeyPressed(Keys.S)) return inputString += "S";
                    if (KeyPressed(Keys.T)) return inputString += "T";
                    if (KeyPressed(Keys.U)) return inputString += "U";
                    if (KeyPressed(Keys.V)) return inputString += "V";
                    if (KeyPressed(Keys.W)) return inputString += "W";
                    if (KeyPressed(Keys.X)) return inputString += "X";
                    if (KeyPressed(Keys.Y)) return inputString += "Y";
                    if (KeyPressed(Keys.Z)) return inputString += "Z";
                }
                else
                {
                    if (KeyPressed(Keys.A)) return inputString += "a";
                    if (KeyPressed(Keys.B)) return inputString += "b";
                    if (KeyPressed(Keys.C)) return inputString += "c";
                    if (KeyPressed(Keys.D)) return inputString += "d";
                    if (KeyPressed(Keys.E)) return inputString += "e";
                    if (KeyPressed(Keys.F)) return inputString += "f";
                    if (KeyPressed(Keys.G)) return inputString += "g";
                    if (KeyPressed(Keys.H)) return inputString += "h";
                    if (KeyPressed(Keys.I)) return inputString += "i";
                    if (KeyPressed(Keys.J)) return inputString += "j";
                    if (KeyPressed(Keys.K)) return inputString += "k";
                    if (KeyPressed(Keys.L)) return inputString += "l";
                    if (KeyPressed(Keys.M)) return inputString += "m";
                    if (KeyPressed(Keys.N)) return inputString += "n";
                    if (KeyPressed(Keys.O)) return inputString += "o";
                    if (KeyPressed(Keys.P)) return inputString += "p";
                    if (KeyPressed(Keys.Q)) return inputString += "q";
                    if (KeyPressed(Keys.R)) return inputString += "r";
                    if (KeyPressed(Keys.S)) return inputString += "s";
                    if (KeyPressed(Keys.T)) return inputString += "t";
                    if (KeyPressed(Keys.U)) return inputString += "u";
                    if (KeyPressed(Keys.V)) return inputString += "v";
                    if (KeyPressed(Keys.W)) return inputString += "w";
                    if (KeyPressed(Keys.X)) return inputString += "x";
                    if (KeyPressed(Keys.Y)) return inputString += "y";
                    if (KeyPressed(Keys.Z)) return inputString += "z";

                    // Only the main-keyboard minus key is accepted here, not the keypad Subtract
                    // key.
                    if (KeyPressed(Keys.OemMinus)) return inputString += "-";

                    // The Space press that starts the simulation in normal mode only adds a space
                    // here, because normal-mode handling does not run while text is entered.
                    if (KeyPressed(Keys.Space)) return inputString += " ";

                    // The top-row digit and the matching numpad key both give the same character.
                    if (KeyPressed(Keys.D0) || KeyPressed(Keys.NumPad0)) return inputString += "0";
                    if (KeyPressed(Keys.D1) || KeyPressed(Keys.NumPad1)) return inputString += "1";
                    if (KeyPressed(Keys.D2) || KeyPressed(Keys.NumPad2)) return inputString += "2";
                    if (KeyPressed(Keys.D3) || KeyPressed(Keys.NumPad3)) return inputString += "3";
                    if (KeyPressed(Keys.D4) || KeyPressed(Keys.NumPad4)) return inputString += "4";
                    if (KeyPressed(Keys.D5) || KeyPressed(Keys.NumPad5)) return inputString += "5";
                    if (KeyPressed(Keys.D6) || KeyPressed(Keys.NumPad6)) return inputString += "6";
                    if (KeyPressed(Keys.D7) || KeyPressed(Keys.NumPad7)) return inputString += "7";
                    if (KeyPressed(Keys.D8) || KeyPressed(Keys.NumPad8)) return inputString += "8";
                    if (KeyPressed(Keys.D9) || KeyPressed(Keys.NumPad9)) return inputString += "9";
                }
            }

            //Delete a character if 'BACK' is pressed
            if (KeyPressed(Keys.Back))
            {
                // Guards the empty string so Substring is never asked for a length of -1.
                if (inputString.Length > 0)
                {
                    inputString = inputString.Substring(0, inputString.Length - 1);
                }
            }

            //Confirm entry if 'ENTER' is pressed
            if (KeyPressed(Keys.Enter))
            {
                // Back is handled before this check, so Back and Enter in the same frame can
                // shorten "a" to "" and cancel. An empty entry cancels, except for NextMap, where
                // it is confirmed; an empty next level then sends the player to level select when
                // the level ends.
                if (inputString.Length > 0 || Main.textEntryReason == TextEntryReason.NextMap)
                {
                    // When called from Update, inputString is stored in Main.enteredText after
                    // this returns, so that field ends up holding inputString even after
                    // ConfirmEntry or CancelEntry runs.
                    Main.ConfirmEntry();
                }
                else
                {
                    Main.CancelEntry();
                }
            }

            //Abort text entry if 'ESCAPE' is pressed
            if (KeyPressed(Keys.Escape))
            {
                // Escape is checked separately from Enter, so both can fire in the same frame.
                Main.CancelEntry();
            }

            return inputString;
        }

        //Mouse actions
        //---------------------------------------------------------------

        /// <summary>
        /// Checks if the left mouse button has been clicked.
        /// </summary>
        /// <returns>True if the button was clicked.</returns>
        public static bool MouseClicked()
        {
            // A click is the Released-to-Pressed change between the last two Updates, so it is
            // true for exactly one frame per press and false while the button stays held.
            return oldMouseState.LeftButton == ButtonState.Released && newMouseState.LeftButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Checks if the right mouse button has been clicked.
        /// </summary>
        /// <returns>True if the button was clicked.</returns>
        public static bool MouseRightClicked()
        {
            // Same change test as MouseClicked, applied to the right button.
            return oldMouseState.RightButton == ButtonState.Released && newMouseState.RightButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Checks if a given key has been pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True, if the key has been pressed.</returns>
        public static bool KeyPressed(Keys key)
        {
            // Keys use the same up-to-down change test, so holding a key gives no repeats; in text
            // entry a held letter is typed once.
            return (oldKeyboardState.IsKeyUp(key) && newKeyboardState.IsKeyDown(key));
        }

        //---------------------------

        /// <summary>
        /// Checks if a mouse cursor is hovering over a given button image.
        /// </summary>
        /// <param name="targetButton">The image (Sprite) to check.</param>
        /// <param name="targetImage">What image of the sprite to show if the button is being hovered over.</param>
        /// <returns>True, if the button is being hovered over.</returns>
        public static bool HoverButton(Sprite targetButton, int targetImage = 1, int failImage = 0)
        {
            // A null sprite gives false and changes nothing, so callers can pass buttons that have
            // not been created yet.
            if (targetButton != null)
            {
                //Get important values
                int mouseX = newMouseState.X;
                int mouseY = newMouseState.Y;
                float buttonX = targetButton.position.X;
                float buttonY = targetButton.position.Y;
                // The hit box uses the size of the image shown now, so if a button's hover and
                // idle images differ in size, the region changes with its state.
                int buttonWidth = targetButton.images[targetButton.currentImage].Width;
                int buttonHeight = targetButton.images[targetButton.currentImage].Height;

                //Check if mouse position lies within a rectangle
                if (mouseX > buttonX && mouseY > buttonY)
                {
                    if (mouseX < buttonX + buttonWidth && mouseY < buttonY + buttonHeight)
                    {
                        // Showing the hover image is a side effect of the test, so checking a
                        // button also updates how it looks.
                        targetButton.currentImage = targetImage;
                        return true;
                    }
                }

                // The idle image is set whenever the pointer is outside, so a button checked every
                // frame always shows its current hover state; callers pick the image indices, such
                // as 3 and 2 for the running play button.
                targetButton.currentImage = failImage;
            }
            return false;
        }
    }
}
