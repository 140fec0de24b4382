/*
 * Defines two pooled animated actors, one moving and one static, with the same lifecycle. While
 * enabled they count down a start delay, then become visible and play their sounds once. They
 * reset themselves to disabled, and so become free in the pool again, once their animation is no
 * longer active. Clone builds copies used to fill a pool.
 */
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common
{
    public class ReusableAnimatedMovingActor : MovingActor<AnimationSet>, IDeepCloneable, Camera.IParallaxable, IPoolableActor, ICollisionActor, IContextDrawable, IContextUpdatable
    {
        #region Members
        /// <summary>
        /// Ensures sounds play once per activation; Reset clears it.
        /// </summary>
        private bool soundHasPlayed;
        public Asset<SoundBank> SoundBank { get; set; }

        /// <summary>
        /// Counted down by Update. ActorCluster sets it when spawning.
        /// </summary>
        [ContentSerializerIgnore]
        public int MillisecondsBeforeActivation { get; set; }
        #endregion Members

        #region Constructors

        public ReusableAnimatedMovingActor()
        {
            this.MillisecondsBeforeActivation = 0;
        }

        public ReusableAnimatedMovingActor(int millisecondsBeforeActivation)
            : this()
        {
            this.MillisecondsBeforeActivation = millisecondsBeforeActivation;
        }

        #endregion Constructors

        #region Methods
        public override void Update(UpdateContext context)
        {
            if (Enabled)
            {
                // The actor moves during the delay even though it is still invisible.
                base.Update(context);

                // The whole elapsed time counts, however long the frame.
                this.MillisecondsBeforeActivation -= (int)context.GameTime.ElapsedGameTime.TotalMilliseconds;

                // A delay of 0 triggers on the first enabled frame. Frame times are truncated to
                // whole milliseconds, so 50 ms at 16.67 ms frames goes 50, 34, 18, 2, -14 and
                // shows on the fourth frame.
                if (this.MillisecondsBeforeActivation <= 0)
                {
                    this.Visible = true;

                    if (!this.soundHasPlayed)
                    {
                        // Sound and SoundBank are independent; either or both play, each only when
                        // present.
                        if (this.Sound != null && this.Sound.AssetContainer != null)
                        {
                            this.Sound.AssetContainer.Play(this.Position, context);
                        }

                        if (this.SoundBank != null && this.SoundBank.AssetContainer != null)
                        {
                            this.SoundBank.AssetContainer.Play(this.Position, context);
                        }

                        this.soundHasPlayed = true;
                    }
                }

                // Checked every enabled frame, even during the delay. Sprites must be non-null.
                if (Sprites.AssetContainer.Active == false)
                {
                    this.Reset();
                }
            }
        }

        public override void Draw(DrawContext context)
        {
            base.Draw(context);
        }

        /// <summary>
        /// Enabled=false is what makes the actor available to ActorPool again. Angle and Position
        /// go through their setters, so they also reach the sprite. Assets, Name and movement
        /// settings are kept.
        /// </summary>
        public virtual void Reset()
        {
            // MovingActor reset
            Visible = false;
            Angle = 0;
            Enabled = false;
            ParallaxLayer = null;
            Position = Vector2.Zero;

            // ReusableAnimatedActor reset
            this.MillisecondsBeforeActivation = 0;
            this.Acceleration = Vector2.Zero;
            this.Deceleration = Vector2.Zero;
            this.Velocity = Vector2.Zero;
            this.soundHasPlayed = false;
        }

        public virtual object Clone()
        {
            // Sprites is cloned and must be non-null; sounds are cloned when present.
            // ParallaxLayer is shared by reference, and the private flag is copied because the
            // initializer runs inside this class.
            return new ReusableAnimatedMovingActor()
            {
                Name = this.Name,
                Enabled = this.Enabled,
                Visible = this.Visible,
                Position = this.Position,
                Sprites = this.Sprites.Clone() as Asset<AnimationSet>,
                Angle = this.Angle,
                ParallaxLayer = this.ParallaxLayer,
                Acceleration = this.Acceleration,
                ClampToScreen = this.ClampToScreen,
                CurrentMass = this.CurrentMass,
                Decelerate = this.Decelerate,
                Deceleration = this.Deceleration,
                Mass = this.Mass,
                MaxSpeed = this.MaxSpeed,
                RotationSpeed = this.RotationSpeed,
                ThrusterPower = this.ThrusterPower,
                Velocity = this.Velocity,
                Sound = this.Sound != null ? this.Sound.Clone() as Asset<Sound> : null,
                SoundBank = this.SoundBank != null ? this.SoundBank.Clone() as Asset<SoundBank> : null,

                soundHasPlayed = this.soundHasPlayed,
            };
        }
        #endregion Methods
    }

    /// <summary>
    /// The static variant has the same lifecycle but no velocity, so its Reset and Clone cover only
    /// Actor-level state.
    /// </summary>
    public class ReusableAnimatedActor : Actor<AnimationSet>, IDeepCloneable, Camera.IParallaxable, IPoolableActor, ICollisionActor, IContextDrawable, IContextUpdatable
    {
        #region Members
        private bool soundHasPlayed;
        public Asset<SoundBank> SoundBank { get; set; }

        [ContentSerializerIgnore]
        public int MillisecondsBeforeActivation { get; set; }
        #endregion Members

        #region Constructors

        public ReusableAnimatedActor()
        {
            this.MillisecondsBeforeActivation = 0;
            this.soundHasPlayed = false;
        }

        public ReusableAnimatedActor(int millisecondsBeforeActivation)
            : this()
        {
            this.MillisecondsBeforeActivation = millisecondsBeforeActivation;
        }

        #endregion Constructors

        #region Methods
        public override void Update(UpdateContext context)
        {
            if (Enabled)
            {
                base.Update(context);

                // Same countdown as the moving variant, truncated to whole milliseconds per frame.
                this.MillisecondsBeforeActivation -= (int)context.GameTime.ElapsedGameTime.TotalMilliseconds;

                if (this.MillisecondsBeforeActivation <= 0)
                {
                    this.Visible = true;

                    if (!this.soundHasPlayed)
                    {
                        if (this.Sound != null && this.Sound.AssetContainer != null)
                        {
                            this.Sound.AssetContainer.Play(this.Position, context);
                        }

                        if (this.SoundBank != null && this.SoundBank.AssetContainer != null)
                        {
                            this.SoundBank.AssetContainer.Play(this.Position, context);
                        }

                        this.soundHasPlayed = true;
                    }
                }

                // An inactive animation returns this actor to the pool even if the delay never ran
                // out.
                if (Sprites.AssetContainer.Active == false)
                {
                    this.Reset();
                }
            }
        }

        public override void Draw(DrawContext context)
        {
            base.Draw(context);
        }

        /// <summary>
        /// Clears only activation state; Sprites, sounds and Name remain for reuse.
        /// </summary>
        public virtual void Reset()
        {
            Visible = false;
            Angle = 0;
            Enabled = false;
            ParallaxLayer = null;
            Position = Vector2.Zero;

            // ReusableAnimatedActor reset
            this.MillisecondsBeforeActivation = 0;
            this.soundHasPlayed = false;
        }

        /// <summary>
        /// Copies only Actor-level members and the sound flag, cloning Sprites (required non-null)
        /// and any sounds.
        /// </summary>
        public virtual object Clone()
        {
            return new ReusableAnimatedActor()
            {
                Name = this.Name,
                Enabled = this.Enabled,
                Visible = this.Visible,
                Position = this.Position,
                Sprites = this.Sprites.Clone() as Asset<AnimationSet>,
                Angle = this.Angle,
                ParallaxLayer = this.ParallaxLayer,

                Sound = this.Sound != null ? this.Sound.Clone() as Asset<Sound> : null,
                SoundBank = this.SoundBank != null ? this.SoundBank.Clone() as Asset<SoundBank> : null,

                soundHasPlayed = this.soundHasPlayed,
            };
        }
        #endregion Methods
    }
}
