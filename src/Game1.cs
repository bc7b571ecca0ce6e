using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using VBXSE;

namespace CellularWarfare
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private bool gameStarted = false;

        public Game1()
        {
            Content.RootDirectory = "Content";
            // The sprite engine is set up in the constructor, before Initialize and LoadContent
            // run, with a 1280 by 720 surface.
            SpriteEngine.Initialize(this, 1280, 720);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
           SpriteEngine.LoadContent();
           Audio.LoadContent(Content);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Main is initialised on the first Update instead of in Initialize, so content loaded
            // in LoadContent is ready by then. That frame does not advance Main.
            if (!gameStarted)
            {
                Main.Initialize();
                gameStarted = true;
            }
            else
            {
                // Main receives the elapsed time in milliseconds.
                Main.Update(
                    (float)gameTime.ElapsedGameTime.TotalMilliseconds
                );
            }
            SpriteEngine.Update(gameTime);
            
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Handle screenshot
            if (Main.screenShotState == ScreenShotState.Rendering)
            {
                Main.cursor.enabled = false;
                SpriteEngine.graphics.GraphicsDevice.SetRenderTarget(Main.screenshotTarget);
                // A new GameTime gives a zero-elapsed snapshot for the capture pass.
                SpriteEngine.Draw(new GameTime());
                // The render target must be reset to null before the normal draw, or the frame
                // would go to the screenshot target instead of the screen.
                SpriteEngine.graphics.GraphicsDevice.SetRenderTarget(null);
                Main.cursor.enabled = true;
                Main.screenShotState = ScreenShotState.Cropping;
            }

            SpriteEngine.Draw(gameTime);
        }
    }
}
