using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.Asset
{
	/// <summary>
	/// The AnimationSet sprite is a special type of sprite that consists of multiple animations (Animation sets), which can be queued up and played back to back.
	/// </summary>
	public class AnimationSet : ISprite, IDeepCloneable
	{
		/// <summary>
		/// The animations that are queued to be drawn on screen.
		/// </summary>
		private List<Animation> spriteDrawQueue;

		/// <summary>
		/// The default animation to fall back on, should the draw queue be empty.
		/// </summary>
		private Animation defaultAnimation;

		/// <summary>
		/// The default animation to fall back on, should the draw queue be empty.
		/// </summary>
		private Animation DefaultAnimation
		{
			get
			{
				if (defaultAnimation == null)
				{
					// Uses the pool entry named "Default", or null when there is none; the result
					// is cached, so a pool filled after the first lookup is only searched again
					// while the cached value is still null.
					defaultAnimation = AnimatedSpritePool.FirstOrDefault(s => s.Name == "Default");
				}

				return defaultAnimation;
			}
		}

		/// <summary>
		/// Available animations to queue up.
		/// </summary>
		public List<Animation> AnimatedSpritePool { get; set; }

		/// <summary>
		/// The bounds of the drawn animation frame.
		/// </summary>
		[ContentSerializerIgnore]
		public Rectangle Bounds { get { return spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault().CurrentSpriteFrame.Bounds; } }

		/// <summary>
		/// The position of the drawn animation frame.
		/// </summary>
		[ContentSerializerIgnore]
		public Vector2 Position { get { return spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault().CurrentSpriteFrame.Position; } set { Animation animation = spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault(); if (animation != null) { animation.CurrentSpriteFrame.Position = value; } } }

		/// <summary>
		/// The rotation of the drawn animation frame.
		/// </summary>
		[ContentSerializerIgnore]
		public float Rotation { get { return spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault().CurrentSpriteFrame.Rotation; } set { Animation animation = spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault(); if (animation != null) { animation.CurrentSpriteFrame.Rotation = value; } } }

		/// <summary>
		/// The bool determination of the drawn animation frame being active.
		/// </summary>
		[ContentSerializerIgnore]
		public bool Active { get { return spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault() != null; } } 

		/// <summary>
		/// Creates a new instance of the AnimationSet sprite class.
		/// </summary>
		public AnimationSet()
		{
			// Both lists start empty, so before anything is queued every frame property falls back
			// to DefaultAnimation.
			spriteDrawQueue = new List<Animation>();
			AnimatedSpritePool = new List<Animation>();
		}

		/// <summary>
		/// Queues an animation with the provided key in the current animation pool.
		/// </summary>
		/// <param name="key">The key of the animation to queue.</param>
		public void QueueAnimation(string key)
		{
			QueueAnimation(key, false);
		}

		/// <summary>
		/// Queues an animation with the provided key in the current animation pool.
		/// </summary>
		/// <param name="key">The key of the animation to queue.</param>
		/// <param name="clear">A bool of whether the current queue should be cleared before the animation is queued.</param>
		public void QueueAnimation(string key, bool clear)
		{
			// Clearing carries the position and rotation of the frame being shown over to the new
			// animation, so switching animations does not make the sprite jump.
			if (clear && spriteDrawQueue.Count > 0)
			{
				Vector2 previousPosition = spriteDrawQueue[0].CurrentSpriteFrame.Position;
				Single previousRotation = spriteDrawQueue[0].CurrentSpriteFrame.Rotation;
				foreach (Animation item in spriteDrawQueue)
				{
					// Each dropped animation is reset before removal, so queuing it again later
					// starts it from its first frame.
					item.Reset(Vector2.Zero);
				}
				spriteDrawQueue.Clear();
				// First throws when no pool entry has this key; GetAnimationByName returns null
				// instead.
				spriteDrawQueue.Add(AnimatedSpritePool.First(sprite => sprite.Name == key));
				spriteDrawQueue[0].CurrentSpriteFrame.Position = previousPosition;
				spriteDrawQueue[0].CurrentSpriteFrame.Rotation = previousRotation;
			}
			else
			{
				// The same pool instance can be queued more than once, and then every copy in the
				// queue shares one frame state.
				spriteDrawQueue.Add(AnimatedSpritePool.First(sprite => sprite.Name == key));
				if (DefaultAnimation != null)
				{
					// A plain queue takes its placement from the default animation and not from
					// the current queue head.
					spriteDrawQueue[spriteDrawQueue.Count - 1].CurrentSpriteFrame.Position = DefaultAnimation.CurrentSpriteFrame.Position;
					spriteDrawQueue[spriteDrawQueue.Count - 1].CurrentSpriteFrame.Rotation = DefaultAnimation.CurrentSpriteFrame.Rotation;
				}
			}
		}

		/// <summary>
		/// Skips to the next animation in the queue that was available at time of queuing.
		/// </summary>
		public void SkipToNextAnimation()
		{
			if (spriteDrawQueue.Count > 0)
			{
				// The removed head is reset first, so it starts over the next time it is queued.
				spriteDrawQueue[0].Reset(Vector2.Zero);
				spriteDrawQueue.RemoveAt(0);
			}
		}

		/// <summary>
		/// Draws the next animation in the draw queue and updates the draw queue.
		/// </summary>
		public void Draw(DrawContext context)
		{
			// When the queue is empty the default animation is drawn and nothing is ever removed,
			// so the default keeps playing.
			Animation animation = spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault();
			if (animation != null)
			{
				animation.Draw(context);
				// Only a non-looping animation that has finished its run is removed; a looping
				// head stays until it is skipped or cleared.
				if (!animation.Loop && animation.FinishedLoop && spriteDrawQueue.Count > 0)
				{
					spriteDrawQueue[0].Reset(Vector2.Zero);
					spriteDrawQueue.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Gets the animation with the provided name.
		/// </summary>
		/// <param name="name">Name of the animation</param>
		/// <returns>An animation with the given name</returns>
		public Animation GetAnimationByName(string name)
		{
			return AnimatedSpritePool.Find(animation => animation.Name == name);
		}


		/// <summary>
		/// Clones an AnimationSet by looping through all current animations in the AnimatedSpritePool and deep cloning them.
		/// </summary>
		/// <returns>An object of type AnimationSet</returns>
		public virtual object Clone()
		{
			// Only the pool is copied; the clone starts with an empty queue and looks up its own
			// default animation.
			AnimationSet sprite = new AnimationSet();
			foreach (Animation item in this.AnimatedSpritePool)
			{
				sprite.AnimatedSpritePool.Add(item.Clone() as Animation);
			}
			return sprite;
		}

		/// <summary>
		/// Gets the transform matrix of the drawn animation frame for rendering.
		/// </summary>
		[ContentSerializerIgnore]
		public Matrix Transform { get { return spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault().CurrentSpriteFrame.Transform; } }

		/// <summary>
		/// Gets the image array pixel color array of the drawn animation frame.
		/// </summary>
		[ContentSerializerIgnore]
		public Color[,] ImageArray { get { return spriteDrawQueue.DefaultIfEmpty(DefaultAnimation).FirstOrDefault().CurrentSpriteFrame.ImageArray; } }
	}
}
