using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Ralvero.Common.Screen
{
	/// <summary>
	/// A layer of the game, such as a menu or the play field, kept on the ScreenManager's stack.
	/// A screen comes on, goes off when another screen covers it, and exits by transitioning off
	/// and removing itself.
	/// </summary>
	public abstract class GameScreen
	{
		public ScreenManager ScreenManager { get; internal set; }

		public PlayerIndex? ControllingPlayer { get; internal set; }

		/// <summary>
		/// A popup does not cover the screens below it.
		/// </summary>
		public bool IsPopup { get; protected set; }

		public bool IsExiting { get; protected internal set; }

		public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;

		/// <summary>
		/// Runs from 1, fully off, to 0, fully on.
		/// </summary>
		public float TransitionPosition { get; protected set; } = 1f;

		public TimeSpan TransitionOnTime { get; protected set; }
		public TimeSpan TransitionOffTime { get; protected set; }

		public GestureType EnabledGestures { get; protected set; }

		/// <summary>
		/// Only serializable screens are saved by ScreenManager.SerializeState.
		/// </summary>
		public bool IsSerializable { get; protected set; } = true;

		public virtual void LoadContent(SessionContext context) { }

		public virtual void UnloadContent(SessionContext context) { }

		/// <summary>
		/// Moves the transition by what the manager set on the context for the screens above this
		/// one. Derived screens call this before their own update.
		/// </summary>
		public virtual void Update(UpdateContext context)
		{
			if (IsExiting)
			{
				ScreenState = ScreenState.TransitionOff;

				if (!UpdateTransition(context.GameTime, TransitionOffTime, 1))
				{
					ScreenManager.RemoveScreen(this);
				}
			}
			else if (context.CoveredByOtherScreen)
			{
				ScreenState = UpdateTransition(context.GameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
			}
			else
			{
				ScreenState = UpdateTransition(context.GameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
			}
		}

		/// <summary>
		/// Returns true while the transition is still under way.
		/// </summary>
		private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
		{
			float delta = time == TimeSpan.Zero ? 1f : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

			TransitionPosition += delta * direction;

			if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
			{
				TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only called for the top screen that is coming on or active.
		/// </summary>
		public virtual void HandleInput(InputState input) { }

		public virtual void Draw(DrawContext context) { }

		/// <summary>
		/// Tells the screen to transition off and then remove itself.
		/// </summary>
		public void ExitScreen()
		{
			IsExiting = true;
		}

		public virtual void Serialize(Stream stream) { }

		public virtual void Deserialize(Stream stream) { }
	}
}
