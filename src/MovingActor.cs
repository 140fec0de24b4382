/*
 * Adds simple motion to Actor. Each enabled update adds acceleration to velocity, caps it at
 * MaxSpeed, optionally brakes it with thrust divided by mass, moves Position by the velocity and
 * can clamp to the camera or viewport. RotateTowardsPosition steps Angle by a fixed amount per
 * call.
 */
using System;
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common
{
    public abstract class MovingActor<T> : Actor<T>, IDeepCloneable, ICollisionActor, Camera.IParallaxable, IContextDrawable, IContextUpdatable
        where T : ISprite
    {
        #region Members
        /// <summary>
        /// Used as a displacement per update: Position gets the whole velocity added each frame,
        /// without time scaling.
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2 Velocity { get; set; }

        [ContentSerializerIgnore]
        public Vector2 Acceleration { get; set; }

        [ContentSerializerIgnore]
        public Vector2 Deceleration { get; set; }
        public float RotationSpeed { get; set; }
        public float ThrusterPower { get; set; }
        public float MaxSpeed { get; set; }
        /// <summary>
        /// MassTotal divides ThrusterPower when braking, so it must be nonzero for the deceleration
        /// to be finite.
        /// </summary>
        public int Mass { get; set; }
        [ContentSerializerIgnore]
        [Obsolete]
        public int CurrentMass { get; set; }
        
        [ContentSerializerIgnore]
        public virtual int MassTotal { get { return this.Mass; } }

        [ContentSerializerIgnore]
        public bool Decelerate { get; set; }

        [ContentSerializerIgnore]
        public bool ClampToScreen { get; set; }
        #endregion Members

        #region Constructors
        protected MovingActor()
            : base()
        {
        }
        #endregion Constructors

        #region Methods
        public override void Update(UpdateContext context)
        {
            // Runs first, so the sprite sync and OnScreen use the position from before this
            // frame's move.
            base.Update(context);

            if (this.Enabled)
            {
                // Calculate the new velocity
                this.Velocity = this.Velocity + this.Acceleration * (float)context.GameTime.ElapsedGameTime.TotalSeconds * (float)context.GameTime.ElapsedGameTime.TotalSeconds;

                // If velocity is more than MaxSpeed, normalize it and multiply with MaxSpeed
                if (this.MaxSpeed > 0 && this.Velocity.LengthSquared() > (this.MaxSpeed * this.MaxSpeed))
                {
                    // Example: MaxSpeed 5 and velocity (6,8) of length 10 normalize to (0.6,0.8),
                    // times 5 gives (3,4).
                    var velocity = Vector2.Normalize(this.Velocity);
                    this.Velocity = velocity * this.MaxSpeed;
                }

                // If the object should decelerate, add the deceleration to the velocity
                if (this.Decelerate && this.Velocity.LengthSquared() > 0.0f)
                {
                    // Below a squared length of 0.005 (about 0.07) the velocity snaps to zero
                    // instead of taking another braking step that could flip its direction.
                    if (this.Velocity.LengthSquared() > 0.005f)
                    {
                        var direction = Vector2.Negate(this.Velocity);
                        direction.Normalize();

                        // The braking magnitude is ThrusterPower/MassTotal. Power 200 and mass 4
                        // give 50; at 1/60 s that is scaled by about 0.000278, roughly 0.014 per
                        // frame.
                        this.Deceleration = direction * (this.ThrusterPower / this.MassTotal);

                        this.Velocity = this.Velocity + this.Deceleration * (float)context.GameTime.ElapsedGameTime.TotalSeconds * (float)context.GameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        this.Velocity = Vector2.Zero;
                    }
                }

                // Move the position of the object based on the velocity
                this.Position = this.Position + this.Velocity;

                // Clamp the object to the game area if told so.
                if (this.Sprites != null && this.ClampToScreen)
                {
                    // Only runs with a sprite asset, because the clamp limits subtract the
                    // sprite's size.
                    this.ClampPosition(context);
                }
            }
        }

        public virtual void RotateTowardsActor<U>(Actor<U> target) where U : ISprite
        {
            // A null target leaves the angle unchanged.
            if (target != null)
            {
                this.RotateTowardsPosition(target.Position);
            }
        }

        /// <summary>
        /// desiredAngle is the direction from the given position to this actor. Angle is shifted by
        /// a quarter turn and wrapped before comparing, and then moves by exactly RotationSpeed per
        /// call: down when the current angle is below the desired one, otherwise up. There is no
        /// snapping, so it settles within RotationSpeed of the target.
        /// </summary>
        public virtual void RotateTowardsPosition(Vector2 position)
        {
            Vector2 targetVector = this.Position - position;
            float desiredAngle = (float)Math.Atan2(targetVector.Y, targetVector.X);
            float currentAngle = MathHelper.WrapAngle(this.Angle - MathHelper.PiOver2);

            #region Fix rotateVelocity towards zero
            if (desiredAngle > currentAngle)
            {
                // Brings desired within π of current. For example, current 3.0 and desired -3.0
                // take the other branch: -3.0 - 3.0 = -6 < -π, so desired becomes about 3.283.
                while (desiredAngle - currentAngle > MathHelper.Pi)
                {
                    desiredAngle -= MathHelper.TwoPi;
                }
            }
            else
            {
                while (desiredAngle - currentAngle < -MathHelper.Pi)
                {
                    desiredAngle += MathHelper.TwoPi;
                }
            }
            #endregion

            if (currentAngle < desiredAngle)
            {
                this.Angle -= RotationSpeed;
            }
            else
            {
                this.Angle += RotationSpeed;
            }
        }

        /// <summary>
        /// Without a camera the limits are zero and viewport size minus sprite size; an 800×600
        /// viewport and a 64×32 sprite give (736,568). With a camera the minimum extends one sprite
        /// size past its Left and Top.
        /// </summary>
        private void ClampPosition(UpdateContext context)
        {
            Vector2 minimumClampPosition, maximumClampPosition;

            if (context.Camera != null)
            {
                minimumClampPosition = new Vector2(context.Camera.Bounds.Left - this.Sprites.AssetContainer.Bounds.Width, context.Camera.Bounds.Top - this.Sprites.AssetContainer.Bounds.Height);
                // With a camera, the maximum comes from its Right and Bottom edges, so the actor
                // stays in view wherever the camera has moved.
                maximumClampPosition = new Vector2(context.Camera.Bounds.Right - this.Sprites.AssetContainer.Bounds.Width, context.Camera.Bounds.Bottom - this.Sprites.AssetContainer.Bounds.Height);
            }
            else
            {
                minimumClampPosition = Vector2.Zero;
                maximumClampPosition = new Vector2(context.GraphicsDevice.Viewport.Width - this.Sprites.AssetContainer.Bounds.Width, context.GraphicsDevice.Viewport.Height - this.Sprites.AssetContainer.Bounds.Height);
            }

            this.Position = Vector2.Clamp(this.Position, minimumClampPosition, maximumClampPosition);
        }
        #endregion Methods
    }
}
