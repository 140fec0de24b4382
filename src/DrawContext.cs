using Ralvero.Common.Camera;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common {
    /// <summary>
    /// Class containing all neccassary parameters for draw calls.
    /// </summary>
    public class DrawContext {
        /// <summary>
        /// Never above 1 once set through TransitionAlpha. Values below 0 are not clamped.
        /// </summary>
        private float transitionAlpha;

        /// <summary>
        /// Get or set the SessionContext.
        /// </summary>
        private SessionContext SessionContext { get; set; }

        /// <summary>
        /// Get the current GraphicsDevice
        /// </summary>
        public GraphicsDevice GraphicsDevice {
            // Read from the session on every access, so the value always reflects the game's
            // current device.
            get { return this.SessionContext.Game.GraphicsDevice; }
        }

        /// <summary>
        /// Get the SpriteBatch
        /// </summary>
        public SpriteBatch SpriteBatch {
            // The SpriteBatch is created in SessionContext.Initialize, so it is null until the
            // session is initialized.
            get { return this.SessionContext.SpriteBatch; }
        }

        /// <summary>
        /// Get the current gameTime.
        /// </summary>
        public GameTime GameTime {
            get { return SessionContext.GameTime; }
        }

        /// <summary>
        /// Get the current camera.
        /// </summary>
        public Camera2d Camera {
            get { return SessionContext.Camera; }
        }

        /// <summary>
        /// Get or set the alpha of transition. Cannot be more than 1. 
        /// </summary>
        public float TransitionAlpha {
            get {
                return this.transitionAlpha;
            }
            set {
                // Only the upper bound is clamped: 1.5 becomes 1, while -0.2 is stored unchanged.
                this.transitionAlpha = value > 1f ? 1f : value;
            }
        }

        /// <summary>
        /// Constructs a new DrawContext.
        /// Cannot make a new DrawContext.
        /// </summary>
        protected DrawContext() {
        }

        /// <summary>
        /// Constructs a new DrawContext belonging to the supplied context.
        /// </summary>
        /// <param name="context">The context this DrawContext is belonging to.</param>
        public DrawContext(SessionContext context) {
            this.SessionContext = context;
        }
    }
}
