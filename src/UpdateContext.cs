using Ralvero.Common.Camera;
using Ralvero.Common.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ralvero.Common {
    /// <summary>
    /// Class containing all neccassary parameters for update calls.
    /// </summary>
    public class UpdateContext {
        /// <summary>
        /// Get or set the SessionContext.
        /// </summary>
        private SessionContext SessionContext { get; set; }

        /// <summary>
        /// Get the current InputState.
        /// </summary>
        public InputState Input { get; private set; }

        /// <summary>
        /// Get the current ContentManager.
        /// </summary>
        public ContentManager ContentManager {
            get { return SessionContext.Content; }
        }

        /// <summary>
        /// Get the current GraphicsDevice
        /// </summary>
        public GraphicsDevice GraphicsDevice {
            get { return SessionContext.Game.GraphicsDevice; }
        }

        /// <summary>
        /// Get the current KeyboardState.
        /// </summary>
        public KeyboardState CurrentKeyboardState {
            // Only the first keyboard state is used. Other entries in Input.CurrentKeyboardStates
            // are ignored here.
            get { return Input.CurrentKeyboardStates[0]; }
        }

        /// <summary>
        /// Get the last KeyboardState.
        /// </summary>
        public KeyboardState LastKeyboardState {
            // Uses the same first entry as CurrentKeyboardState, so press and release are detected
            // against the previous frame's state.
            get { return Input.LastKeyboardStates[0]; }
        }

        /// <summary>
        /// Get the current MouseState.
        /// </summary>
        public MouseState CurrentMouseState {
            get { return Input.CurrentMouseState; }
        }

        /// <summary>
        /// Get the last MouseState.
        /// </summary>
        public MouseState LastMouseState {
            get { return Input.LastMouseState; }
        }

        /// <summary>
        /// Get the current GameTime.
        /// </summary>
        public GameTime GameTime {
            get { return SessionContext.GameTime; }
        }
        
        /// <summary>
        /// Get the current Player.
        /// </summary>
        public IPlayer Player {
            get { return SessionContext.Player; }
        }

        /// <summary>
        /// Get the current camera.
        /// </summary>
        public Camera2d Camera {
            get { return SessionContext.Camera; }
        }

        /// <summary>
        /// Reset each frame by ClearScreenInformation. It is true whenever the game window is not
        /// active.
        /// </summary>
        internal bool OtherScreenHasFocus {
            get; set;
        }

        internal bool CoveredByOtherScreen {
            get; set;
        }

        /// <summary>
        /// Constructs a new UpdateContext.
        /// </summary>
        /// <param name="context">The SessionContext this UpdateContext is belonging to.</param>
        public UpdateContext(SessionContext context) {
            this.SessionContext = context;
            // Each UpdateContext owns its own InputState. Input.Update must run once per frame for
            // the Current/Last pairs to advance.
            this.Input = new InputState();
        }

        internal virtual void ClearScreenInformation() {
            // Losing window focus is treated as another screen having focus, so input can be
            // ignored while the game is in the background.
            this.OtherScreenHasFocus = !SessionContext.Game.IsActive;
            this.CoveredByOtherScreen = false;
        }

        /// <summary>
        /// Call this once per frame. A second call in the same frame makes Last equal Current, and
        /// no press or release edges are seen.
        /// </summary>
        internal virtual void Update() {
            this.Input.Update();
        }
    }
}
