/*
 * Provides a base for game objects that own a sprite asset. Position and Angle are kept in fields
 * and copied into the sprite whenever one is present. Update copies them again while the actor is
 * enabled, then decides OnScreen from either a camera projection or the viewport. Draw renders
 * only visible actors. Collision tests first require overlapping bounding boxes and then refine
 * the result at the chosen accuracy. A nearest-target search compares squared distances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvero.Common.Asset;
using Ralvero.Common.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common
{
    public abstract class Actor<T> : CommonObject, IDeepCloneable, ICollisionActor, IParallaxable, IContextDrawable, IContextUpdatable
        where T : ISprite
    {
        #region Members
        /// <summary>
        /// Backing field that keeps the position even when there is no sprite, so the value
        /// survives until a sprite exists to receive it.
        /// </summary>
        private Vector2 position;
        private float angle;
        public Asset<T> Sprites { get; set; }

        [ContentSerializerIgnore]
        public ISprite Sprite
        {
            get
            {
                // The 'as' cast yields null both when Sprites is null and when its container is
                // not an ISprite.
                if (this.Sprites != null)
                {
                    return this.Sprites.AssetContainer as ISprite;
                }

                return null;
            }
        }

        [ContentSerializerIgnore]
        public Vector2 Position
        {
            get { return position; }
            // The sprite is updated only when one exists, but the field always stores the value,
            // so the getter works without a sprite.
            set
            {
                if (this.Sprite != null)
                {
                    this.Sprite.Position = value;
                }
                position = value;
            }
        }

        [ContentSerializerIgnore]
        public float Angle
        {
            get { return angle; }
            set
            {
                if (this.Sprite != null)
                {
                    this.Sprite.Rotation = value;
                }
                angle = value;
            }
        }

        public Asset<Sound> Sound { get; set; }

        [ContentSerializerIgnore]
        public bool Visible { get; set; }

        [ContentSerializerIgnore]
        public bool Enabled { get; set; }

        /// <summary>
        /// Written only by Update, so it reflects the state as of the last update.
        /// </summary>
        public bool OnScreen { get; private set; }

        [ContentSerializerIgnore]
        public ParallaxLayer ParallaxLayer { get; set; }

        [ContentSerializerIgnore]
        public Rectangle BoundingBox
        {
            // Reads Sprites.AssetContainer directly, so Sprites must be non-null or this throws a
            // NullReferenceException.
            get { return this.Sprites.AssetContainer.Bounds; }
        }
        #endregion Members

        #region Constructors
        /// <summary>
        /// New actors start disabled and hidden, so Update will not push Position or Angle into the
        /// sprite and Draw does nothing until a caller turns them on.
        /// </summary>
        public Actor()
        {
            this.Enabled = false;
            this.Visible = false;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// OnScreen is recomputed whenever Sprites is set, even for disabled actors. Only the
        /// sprite sync is gated by Enabled.
        /// </summary>
        public virtual void Update(UpdateContext context)
        {
            if (this.Sprites != null)
            {
                if (this.Enabled)
                {
                    this.Sprite.Position = this.Position;
                    this.Sprite.Rotation = this.Angle;
                }

                if (context.Camera != null)
                {
                    // This limits the visibility to what's inside the viewport (the TV screen). Cameras that are larger (in terms of width and height), will actually render a larger part of the world.
                    Vector2 parallax      = (this.ParallaxLayer == null) ? Vector2.One : this.ParallaxLayer.Parallax;
                    // An actor without a parallax layer uses Vector2.One, meaning no parallax
                    // scaling is passed to the camera.
                    Vector2 screenPosition = context.Camera.WorldToScreen(this.Position, parallax);
                    // Only this single point is tested, not the sprite's extent. Casting truncates
                    // toward zero, so a screen position of (12.7, -0.3) becomes (12, 0) and counts
                    // as inside.
                    Point point           = new Point((int)screenPosition.X, (int)screenPosition.Y);

                    this.OnScreen         = context.GraphicsDevice.Viewport.Bounds.Contains(point);
                }
                else
                {
                    // This limits the visibility to what's inside the world (the camera). There are no scaling or alike in place, so objects will start disappearing instantly if they
                    // move off screen
                    this.OnScreen = this.Sprites.AssetContainer.Bounds.Intersects(context.GraphicsDevice.Viewport.Bounds);
                }
            }
            else
            {
                // An actor with no sprite asset is never on screen.
                this.OnScreen = false;
            }
        }

        /// <summary>
        /// Only Visible is checked, not Enabled, so a hidden-but-enabled actor still updates and a
        /// visible one draws even when disabled.
        /// </summary>
        public virtual void Draw(DrawContext context)
        {
            if (this.Visible)
            {
                this.Sprites.AssetContainer.Draw(context);
            }
        }

        [Obsolete("This method has been replaced by the method utilizing the ICollisionActor interface")]
        public virtual bool CollidesWith(Actor<T> target)
        {
            // Compares the raw sprite bounds only, with no accuracy choice and no collision
            // position.
            return this.Sprites.AssetContainer.Bounds.Intersects(target.Sprites.AssetContainer.Bounds);
        }

        /// <summary>
        /// Every accuracy level first needs overlapping bounding boxes. The out position is
        /// assigned on every path, and Vector2.Zero means no hit.
        /// </summary>
        public virtual bool CollidesWith(ICollisionActor target, CollisionAccuracy accuracy, out Vector2 position)
        {
            if (this.BoundingBox.Intersects(target.BoundingBox))
            {
                switch (accuracy)
                {
                    case CollisionAccuracy.BoundingBox:
                        {
                            var intersection = Rectangle.Intersect(this.BoundingBox, target.BoundingBox);
                            // Uses the centre of the overlap rectangle with integer division. For
                            // example, X=10 and Width=5 give 10+2=12.
                            position = new Vector2(intersection.X + (intersection.Width / 2), intersection.Y + (intersection.Height / 2));
                            return true;
                        }
                    case CollisionAccuracy.BoundingSphere:
                        {
                            // Rectangle.Center is an integer Point; the differences are widened to
                            // float here.
                            float distanceX = this.BoundingBox.Center.X - target.BoundingBox.Center.X;
                            float distanceY = this.BoundingBox.Center.Y - target.BoundingBox.Center.Y;
                            var distanceSquared = (distanceX * distanceX) + (distanceY * distanceY);

                            // The radius is half the shorter side, using integer division. A 33×20
                            // box gives min(16,10)=10, a circle that fits inside the box.
                            var minRadius = Math.Min(BoundingBox.Width / 2, BoundingBox.Height / 2);
                            var minTargetRadius = Math.Min(target.BoundingBox.Width / 2, target.BoundingBox.Height / 2);

                            // Squared values are compared to avoid a square root. Radii 10 and 6
                            // give a threshold of 256, so centres 15 apart (225) collide and
                            // centres 17 apart (289) do not.
                            if (distanceSquared <= (minRadius + minTargetRadius) * (minRadius + minTargetRadius))
                            {
                                var intersection = Rectangle.Intersect(this.BoundingBox, target.BoundingBox);
                                position = new Vector2(intersection.X + (intersection.Width / 2), intersection.Y + (intersection.Height / 2));
                                return true;
                            }
                            else
                            {
                                position = Vector2.Zero;
                                return false;
                            }
                        }
                    // Accurate and any unlisted enum value fall through to the per-pixel test,
                    // which receives the threshold 254 for both sprites.
                    case CollisionAccuracy.Accurate:
                    default:
                        {
                            byte lowestAllowedAlpha = 254;
                            return Asset.Sprite.SpritesCollide(this.Sprite, target.Sprite, lowestAllowedAlpha, lowestAllowedAlpha, out position);
                        }
                }
            }

            position = Vector2.Zero;
            return false;
        }
        
        /// <summary>
        /// An empty hook that subclasses override. ActorPool calls it on both actors of a colliding
        /// pair with the same position.
        /// </summary>
        public virtual void CollisionOccured(Vector2 collisionPosition, ICollisionActor target)
        {
        }

        /// <summary>
        /// Returns the target with the smallest squared distance, excluding this actor by
        /// reference. It returns default(U) when no candidate qualifies.
        /// </summary>
        public U FindClosestTarget<U>(List<U> targets) where U : Actor<T>
        {
            U nearestTarget = default(U);
            float nearestTargetDistance = float.MaxValue;

            // With zero or one entry no distance is compared. An empty list yields default(U), and
            // a single entry is returned unless it is this actor.
            if (targets.Count < 2)
            {
                U target = targets.DefaultIfEmpty(default(U)).FirstOrDefault();

                if (this != target)
                {
                    nearestTarget = target;
                }
            }
            else
            {
                foreach (U target in targets)
                {
                    // The strict less-than keeps the earliest entry on ties. The distance is
                    // computed again on the next line for the assignment.
                    if (Vector2.DistanceSquared(target.Position, this.Position) < nearestTargetDistance && this != target)
                    {
                        nearestTarget = target;
                        nearestTargetDistance = Vector2.DistanceSquared(target.Position, this.Position);
                    }
                }
            }

            return nearestTarget;
        }

        /// <summary>
        /// Always throws. A subclass that lists IDeepCloneable itself and declares its own Clone
        /// receives calls made through that interface, but a call through an Actor&lt;T&gt;
        /// reference still reaches this method.
        /// </summary>
        public virtual object Clone()
        {
            throw new NotImplementedException("Abstract classes can't be instantiated, so Clone() would do nothing. This is here to force subclasses to implement their own Clone() method. If you get any errors, ensure to create the method using 'public new object Clone()'");
        }
        #endregion Methods
    }
}
