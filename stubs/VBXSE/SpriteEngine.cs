// Stand-in for the VBXSE sprite engine, which no registry serves: a small working replacement
// over MonoGame with only the members that the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE
{
    public static class SpriteEngine
    {
        public static GraphicsDeviceManager graphics = null;
        public static SpriteFont spriteFont = null;

        private static Game game = null;
        private static SpriteBatch spriteBatch = null;
        private static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        // Kept in the order the objects were created, so equal depths draw the later on top.
        private static List<GObject> objects = new List<GObject>();

        public static void Initialize(Game game, int width, int height)
        {
            SpriteEngine.game = game;
            graphics = new GraphicsDeviceManager(game);
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
        }

        /// <summary>
        /// Loads every PNG in Content/Graphics as a texture named by its file name, with alpha
        /// premultiplied as the XNA content pipeline did.
        /// </summary>
        public static void LoadContent()
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            string folder = Path.Combine(AppContext.BaseDirectory, game.Content.RootDirectory, "Graphics");
            foreach (string path in Directory.GetFiles(folder, "*.png"))
            {
                textures[Path.GetFileNameWithoutExtension(path)] = Texture2D.FromFile(graphics.GraphicsDevice, path, DefaultColorProcessors.PremultiplyAlpha);
            }
            spriteFont = game.Content.Load<SpriteFont>("Font");
        }

        public static void Update(GameTime gameTime)
        {
            foreach (GObject obj in objects)
            {
                obj.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Draws every enabled object into the current render target, higher depth first, so a
        /// lower depth is in front.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            foreach (GObject obj in objects.OrderByDescending(o => o.depth))
            {
                if (obj.enabled) obj.Draw(spriteBatch);
            }
            spriteBatch.End();
        }

        public static Sprite CreateSprite(string image, int x, int y, float scale = 1f)
        {
            return CreateMultiSprite(new string[] { image }, x, y, scale);
        }

        public static Sprite CreateSprite(Texture2D texture, int x, int y)
        {
            return Add(new Sprite(new Texture2D[] { texture }, new string[] { "" }, x, y, 1f));
        }

        public static Sprite CreateMultiSprite(string[] images, int x, int y, float scale = 1f)
        {
            return Add(new Sprite(images.Select(name => textures[name]).ToArray(), images, x, y, scale));
        }

        public static GText CreateGText(string text, int x, int y)
        {
            GText gText = new GText();
            gText.text = text;
            gText.position = new Vector2(x, y);
            return Add(gText);
        }

        public static void EraseGObject(GObject obj)
        {
            objects.Remove(obj);
        }

        public static void ToggleFullscreen()
        {
            graphics.ToggleFullScreen();
        }

        private static T Add<T>(T obj) where T : GObject
        {
            objects.Add(obj);
            return obj;
        }
    }
}
