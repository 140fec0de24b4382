/*
 * Plays a sprite sequence by drawing it. Each Draw call draws the current frame and counts how
 * often that frame has been drawn, and moves on once the count reaches TimesToDrawFrames, so frame
 * timing follows draw calls, not elapsed time. At the last frame the sequence wraps to the first
 * when Loop is set; otherwise it holds the last frame and sets FinishedLoop. AnimationReader
 * builds an Animation from content by reading a name, loading one sprite per stored path, and then
 * reading the loop flag and the per-frame draw count. Reset rewinds the sequence and moves every
 * sprite to one position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common.Asset
{
    public class Animation : CommonObject, IDeepCloneable, IContextDrawable
    {
        /// <summary>
        /// Index into Sprites of the frame that Draw shows next.
        /// </summary>
        private int frameCounter;
        /// <summary>
        /// How many times the current frame has been drawn so far, compared against
        /// TimesToDrawFrames.
        /// </summary>
        private int frameDrawnTimes;

        public List<Sprite> Sprites { get; protected internal set; }
        public List<string> Paths { get; set; }
        public bool Loop { get; set; }
        public int TimesToDrawFrames { get; set; }
        public bool FinishedLoop { get; private set; }
        public bool Visible { get; set; }

        [ContentSerializerIgnore]
        public Sprite CurrentSpriteFrame
        {
            get
            {
                return Sprites[frameCounter];
            }
        }

        /// <summary>
        /// Paths stays null until it is set, as the reader does.
        /// </summary>
        public Animation()
        {
            this.Sprites = new List<Sprite>();
            this.frameCounter = 0;
            this.FinishedLoop = false;
        }

        public void Draw(DrawContext context)
        {
            if (Sprites.Count > 0 && Sprites.Count >= frameCounter)
            {
                Sprites[frameCounter].Draw(context);

                // The count is tested before it is incremented, so with TimesToDrawFrames 3 the
                // first frame is drawn 4 times (draws 1 to 4) and each later frame 3 times. This
                // is because every advance resets the count to 0 and the increment below then
                // brings it to 1.
                if (this.frameDrawnTimes >= this.TimesToDrawFrames)
                {
                    if (this.frameCounter == Sprites.Count - 1 && Loop)
                    {
                        this.frameCounter = 0;
                        this.frameDrawnTimes = 0;
                    }
                    else if (this.frameCounter == Sprites.Count - 1 && !Loop)
                    {
                        // With Loop off, the last frame stays current and is drawn on every call,
                        // and FinishedLoop stays true until Reset.
                        this.FinishedLoop = true;
                    }
                    else
                    {
                        this.frameCounter += 1;
                        this.frameDrawnTimes = 0;
                    }
                }

                frameDrawnTimes += 1;
            }
        }

        /// <summary>
        /// The copy resumes at the same frame with its own clone of each sprite, but its
        /// frameDrawnTimes starts at 0. Paths is the same list object as the source's.
        /// </summary>
        public virtual object Clone()
        {
            var clone = new Animation();

            clone.Name = this.Name;
            this.Sprites.ForEach(sprite => clone.Sprites.Add(sprite.Clone() as Sprite));
            clone.Paths = this.Paths;
            clone.frameCounter = this.frameCounter;
            clone.Loop = this.Loop;
            clone.FinishedLoop = this.FinishedLoop;
            clone.TimesToDrawFrames = this.TimesToDrawFrames;

            return clone;
        }

        public void Reset(Vector2 position)
        {
            this.frameCounter = 0;
            this.frameDrawnTimes = 0;
            this.FinishedLoop = false;
            this.Sprites.ForEach(sprite => sprite.Position = position);
        }
    }

    public class AnimationReader : ContentTypeReader<Animation>
    {

        /// <summary>
        /// Values must be read in the stored order: name, path list, Loop, then TimesToDrawFrames.
        /// When an existing instance is passed in, its sprites are appended to, not replaced.
        /// </summary>
        protected override Animation Read(ContentReader input, Animation existingInstance)
        {
            var animation = existingInstance;

            if (animation == null)
            {
                animation = new Animation();
            }
            animation.Name = input.ReadString();
            animation.Paths = input.ReadRawObject<List<string>>();

            foreach (var path in animation.Paths)
            {
                animation.Sprites.Add(input.ContentManager.Load<Sprite>(path));
            }

            animation.Loop = input.ReadBoolean();
            animation.TimesToDrawFrames = input.ReadInt32();

            return animation;
        }

    }
}
