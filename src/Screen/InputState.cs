using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Ralvero.Common.Screen
{
	/// <summary>
	/// Reads the keyboard, mouse and touch gestures once a frame, and keeps the states of the
	/// frame before, so presses and releases can be told apart.
	/// </summary>
	public class InputState
	{
		/// <summary>
		/// Index 0 is the keyboard.
		/// </summary>
		public KeyboardState[] CurrentKeyboardStates { get; } = new KeyboardState[1];
		public KeyboardState[] LastKeyboardStates { get; } = new KeyboardState[1];

		public MouseState CurrentMouseState { get; set; }
		public MouseState LastMouseState { get; set; }

		/// <summary>
		/// The touch gestures read this frame.
		/// </summary>
		public List<GestureSample> Gestures { get; } = new List<GestureSample>();

		/// <summary>
		/// Moves the current states to the last ones and reads the new states.
		/// </summary>
		public void Update()
		{
			LastKeyboardStates[0] = CurrentKeyboardStates[0];
			CurrentKeyboardStates[0] = Keyboard.GetState();

			LastMouseState = CurrentMouseState;
			CurrentMouseState = Mouse.GetState();

			Gestures.Clear();
			while (TouchPanel.IsGestureAvailable)
			{
				Gestures.Add(TouchPanel.ReadGesture());
			}
		}
	}
}
