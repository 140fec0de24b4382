using System;
using System.Collections.Generic;
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralvero.Common.Camera;

namespace Ralvero.Common {
    /// <summary>
    /// Container class for holding information about the current session. 
    /// </summary>
    public sealed class SessionContext : GameComponent {
        /// <summary>
        /// Private ContentManager, handled by lazy load. 
        /// You can access this by the public property Content.
        /// </summary>
        private ContentManager content;

        /// <summary>
        /// Private Camera2d, handled by lazy load. 
        /// You can access this by the public property Camera.
        /// </summary>
        private Camera2d camera;

        /// <summary>
        /// Private Random, static to share it. Handled by lazy load.
        /// You can access this by the public property RandomObject.
        /// </summary>
        private static Random random;

        /// <summary>
        /// Private fonts, static to share it. Handled by lazy load.
        /// You can access this by the public property fonts.
        /// </summary>
        private static Dictionary<string, SpriteFont> fonts;

        /// <summary>
        /// Constructs a new SessionContext.
        /// </summary>
        /// <param name="game">Current running game</param>
        public SessionContext(Game game)
            : base(game) {
            // A zero GameTime lets readers get a value before the first Update call.
            this.GameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
        }

        /// <summary>
        /// Marked as an error, so any call to this constructor fails to compile. The fonts argument
        /// is never used.
        /// </summary>
        [Obsolete("Don't use this. Set fonts explicitly.", true )]
        public SessionContext(Game game, Dictionary<string, SpriteFont> fonts)
            : this(game) {
        }

        /// <summary>
        /// Get the current GameTime.
        /// </summary>
        public GameTime GameTime { get; private set; }

        /// <summary>
        /// Get the current ContentManager.
        /// </summary>
        public ContentManager Content {
            get {
                if (this.content == null) {
                    // Created on first access with the root folder "Content" and the game's
                    // services.
                    this.content = new ContentManager(this.Game.Services, "Content");
                }
                return this.content;
            }
        }

        /// <summary>
        /// Get the current SpriteBatch.
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// Get or set the current IPlayer.
        /// </summary>
        public IPlayer Player {
            get;
            set;
        }

        /// <summary>
        /// Get the current Camera2d.
        /// </summary>
        public Camera2d Camera {
            get {
                if (camera == null) {
                    // Lazy creation covers reads that happen before Initialize. Initialize then
                    // replaces the camera with a new one.
                    camera = new Camera2d(this.Game.GraphicsDevice.Viewport);
                }
                return camera;
            }
        }
        
        [Obsolete]
        /// <summary>
        /// Get or set the current masterVolumeLevel.
        /// Is a value between 0.0f and 1.0f.
        /// </summary>
        public float MasterVolumeLevel {
            get;
            set;
        }

        /// <summary>
        /// Get the current UpdateContext.
        /// </summary>
        public UpdateContext UpdateContext { get; private set; }

        /// <summary>
        /// Get the current DrawContext.
        /// </summary>
        public DrawContext DrawContext { get; private set; }

        /// <summary>
        /// Get or set the random object of this context.
        /// </summary>
        public static Random RandomObject {
            get {
                if (random == null) {
                    // One shared Random for all sessions. The Random class is not thread-safe.
                    random = new Random();
                }
                return random;
            }
        }
        
        /// <summary>
        /// Get the current fonts.
        /// </summary>
        public static Dictionary<string, SpriteFont> Fonts {
            get {
                if (fonts == null) {
                    // Shared by every session for the life of the process.
                    fonts = new Dictionary<string, SpriteFont>();
                }

                return fonts;
            }
        }

        /// <summary>
        /// Get or set the master level volume. This will also be the master level for music.
        /// Value returned is between 0.0f and 1.0f.
        /// </summary>
        public static float MasterLevelVolume { get; set; }

        /// <summary>
        /// Get or set the master level music. This will change with MasterLevelVolume but not the other way around.
        /// </summary>
        public static float MasterLevelMusic { get; set; }
        
        public override void Update(GameTime gameTime) {
            // Saves the frame time so the contexts can read it. This only happens if the component
            // is added to the game's components.
            this.GameTime = gameTime;
        }
        
        public override void Initialize() {
            // Init SpriteBatch and contexts
            this.SpriteBatch = new SpriteBatch(this.Game.GraphicsDevice);
            // The SpriteBatch is created before the contexts, so that both contexts can find it
            // through the session.
            this.DrawContext = new DrawContext(this);
            this.UpdateContext = new UpdateContext(this);
            
            // Init camera
            this.camera = new Camera2d(this.Game.GraphicsDevice.Viewport);
            
            // Set master-level stuff
            MasterLevelVolume = 1.0f;
            // Both master levels are static, so initializing any session resets them to 1 for the
            // whole process.
            MasterLevelMusic = 1.0f;
        }

        protected override void Dispose(bool disposing) {
            // The SpriteBatch and the ContentManager made here are released with the session.
            if (disposing) {
                this.SpriteBatch?.Dispose();
                this.content?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
