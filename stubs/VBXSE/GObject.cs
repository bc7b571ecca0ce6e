// Stand-in for the VBXSE sprite engine's scene objects: sprites, texts and sprite animations,
// with only the members that the game calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE
{
    public abstract class GObject
    {
        public Vector2 position;
        public float depth = 0;
        public bool enabled = true;
        public Color color = Color.White;
        public float scale = 1f;

        public void SetX(float x)
        {
            position.X = x;
        }

        public void SetY(float y)
        {
            position.Y = y;
        }

        public virtual void Update(float milliseconds)
        {
        }

        public abstract void Draw(SpriteBatch spriteBatch);
    }

    public class Sprite : GObject
    {
        public Texture2D[] images;
        public int currentImage = 0;

        private string[] imageNames;
        private Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private Animation? animation = null;
        private int firstFrame = 0;
        private float animationTime = 0;

        public Sprite(Texture2D[] images, string[] imageNames, int x, int y, float scale)
        {
            this.images = images;
            this.imageNames = imageNames;
            position = new Vector2(x, y);
            this.scale = scale;
        }

        public Texture2D GetImage()
        {
            return images[currentImage];
        }

        public void AddAnimation(string name, Animation animation)
        {
            animations[name] = animation;
        }

        public void ChangeAnimation(string name)
        {
            animation = animations[name];
            firstFrame = Array.IndexOf(imageNames, animation.Value.startingFrame);
            animationTime = 0;
            currentImage = firstFrame;
        }

        public override void Update(float milliseconds)
        {
            if (animation == null) return;
            animationTime += milliseconds;
            currentImage = firstFrame + (int)(animationTime / animation.Value.msPerFrame) % animation.Value.numberOfFrames;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(GetImage(), position, null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }

    public class GText : GObject
    {
        public string text = "";

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(SpriteEngine.spriteFont, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }

    public struct Animation
    {
        public string name;
        public string startingFrame;
        public int numberOfFrames;
        public float msPerFrame;

        public Animation(string name, string startingFrame, int numberOfFrames, float msPerFrame)
        {
            this.name = name;
            this.startingFrame = startingFrame;
            this.numberOfFrames = numberOfFrames;
            this.msPerFrame = msPerFrame;
        }
    }
}
