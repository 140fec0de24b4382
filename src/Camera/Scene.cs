using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.Camera {
    /// <summary>
    /// Abstract class, which shows the basis of a Scene. Scene is a layer-based system for view and controll, which was made with big games, like platformers in mind.  
    /// </summary>
    public abstract class Scene : IContextDrawable, IContextUpdatable {
        /// <summary>
        /// Controller is ParallaxLayers, which shows the actually view. A ParallaxLayer can hold IParllaxables, or drawable items in the game.
        /// Hvert parallax lag vil da oppdatere og vise alle sine IParallaxable, og dermed gi en skalart vising, og kontroll av **#everything.
        /// </summary>
        protected List<ParallaxLayer> ParallaxLayers { get; set; }

        /// <summary>
        /// Get or set if the Scene are enabled, and Updated.
        /// </summary>
        public bool Enabled {
            get;
            set;
        }

        /// <summary>
        /// Get or set if the Scene are visible, and Draws.
        /// </summary>
        public bool Visible {
            get;
            set;
        }

        protected SessionContext sessionContext;

        /// <summary>
        /// Constructs a new Scene.
        /// </summary>
        /// <param name="context">SessionContext you want the Scene to have</param>
        public Scene(SessionContext context) {
            this.sessionContext = context;
            this.ParallaxLayers = new List<ParallaxLayer>();
        }

        /// <summary>
        /// Layers draw in list order, so later layers appear on top. Each layer still checks its
        /// own Visible flag.
        /// </summary>
        public virtual void Draw(DrawContext context) {
            if (this.Visible) {
                this.ParallaxLayers.Where(layer => layer.Visible).ToList()
                    .ForEach(layer => layer.Draw(context));
            }
        }

        public virtual void Update(UpdateContext context) {
            if (this.Enabled) {
                // The enabled layers are copied before updating, so a layer's Update may add or
                // remove layers without breaking this loop.
                this.ParallaxLayers.Where(layer => layer.Enabled).ToList()
                    .ForEach(layer => layer.Update(context)); 
            }
        }
    }
}
