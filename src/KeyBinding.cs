using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Ralvero.Common {
    /// <summary>
    /// Class for easy key bindings. 
    /// </summary>
    public sealed class KeyBinding : CommonObject {
        /// <summary>
        /// Delegate for actions on hold.
        /// </summary>
        public delegate void OnHold();

        /// <summary>
        /// Delegate for actions on press.
        /// </summary>
        public delegate void OnPress();

        /// <summary>
        /// Delegate for actions on release.
        /// </summary>
        public delegate void OnRelease();

        /// <summary>
        /// Delegate to call on key pressed.
        /// </summary>
        public OnPress KeyPressed {
            get;
            set;
        }

        /// <summary>
        /// Delegate to call on key held.
        /// </summary>
        public OnHold KeyHeld {
            get;
            set;
        }

        /// <summary>
        /// Delegate to call on key released.
        /// </summary>
        public OnRelease KeyReleased {
            get;
            set;
        }

        /// <summary>
        /// Get the Key inthis binding.
        /// </summary>
        public Keys Key {
            get;
            set;
        }

        /// <summary>
        /// Private constructor is used to make Serializing work.
        /// </summary>
        /// <remarks>
        /// This contructor is used to make form the content pipeline to be able to serialize the object.
        /// </remarks>
        private KeyBinding() {
            this.KeyHeld = null;
            this.KeyPressed = null;
            this.KeyReleased = null;
        }

        /// <summary>
        /// Constructs a new KeyBinding.
        /// </summary>
        /// <param name="key">Which key to bind to.</param>
        /// <param name="keyPressed">What to do on press.</param>
        /// <param name="keyHeld">What to do on hold.</param>
        /// <param name="keyReleased">What to do on release.</param>
        public KeyBinding(Keys key, OnPress keyPressed, OnHold keyHeld, OnRelease keyReleased)
            : base(key.ToString() + " binding") {
            // At least one action is required, but any combination of the three is allowed; the
            // unused ones stay null.
            if (keyPressed == null && keyHeld == null && keyReleased == null) {
                throw new ArgumentNullException("keyPressed", "Cannot bind to a key unless at least one of key pressed, key held or key released is a valid delegate.");
            }

            this.Key = key;
            this.KeyPressed = keyPressed;
            this.KeyHeld = keyHeld;
            this.KeyReleased = keyReleased;
        }

        // Regn ut tilstanden/handlingen til knappen
        public void HandleInput(UpdateContext context) {
            // While the key stays down, KeyHeld fires every frame, including the first. On that
            // first frame KeyHeld runs before KeyPressed.
            if (context.CurrentKeyboardState.IsKeyDown(Key)) {
                if (KeyHeld != null) {
                    KeyHeld();
                }
                // A press is an up-to-down change between the last and current frame, so
                // KeyPressed fires only once per press.
                if (context.LastKeyboardState.IsKeyUp(Key)) {
                    if (KeyPressed != null) {
                        KeyPressed();
                    }
                }
            } else if (context.LastKeyboardState.IsKeyDown(Key)) {
                // This check always passes in the else branch, so a release is simply "down last
                // frame, up now".
                if (context.CurrentKeyboardState.IsKeyUp(Key)) {
                    if (KeyReleased != null) KeyReleased();
                }
            }
        }
    }
}
