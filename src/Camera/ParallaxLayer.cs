using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.Camera {
    /// <summary>
    /// Class for holding IParallaxable's.
    /// </summary>
    public class ParallaxLayer : IContextDrawable, IContextUpdatable {
        /// <summary>
        /// Camera this ParallaxLayer belongs to
        /// </summary>
        private Camera2d camera;

        /// <summary>
        /// List of holded IParallaxable items.
        /// </summary>
        private List<IParallaxable> items;

        /// <summary>
        /// Get or set if this layer is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Get or set if this layer is visible.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Get or set the parallax of the layer
        /// </summary>
        public Vector2 Parallax { get; set; }

        /// <summary>
        /// Get or set the blend state of the spritebatch used  with the items in this ParallaxLayer.
        /// </summary>
        public BlendState BlendState { get; set; }

        /// <summary>
        /// Get or set the SpriteSortMode of the spritebatch used with the items in this Parallax.
        /// </summary>
        public SpriteSortMode SpriteSortMode { get; set; }

        /// <summary>
        /// Constructs a new ParallaxLayer. Use this constructor if you just want a default ParallaxLayer.
        /// </summary>
        public ParallaxLayer(Camera2d camera) {
            // Defaults: a parallax of (1,1) passes the camera factor through unchanged, with
            // deferred sorting and alpha blending. Enabled and Visible stay false until set, so a
            // new layer neither updates nor draws.
            this.Parallax = Vector2.One;
            this.SpriteSortMode = SpriteSortMode.Deferred;
            this.BlendState = BlendState.AlphaBlend;
            this.camera = camera;
            items = new List<IParallaxable>();
        }

        /// <summary>
        /// Constructs a new ParallaxLayer. Use this constructor if you just want to set layerDepth, but use the default value of spriteSortMode and blendState.
        /// </summary>
        /// <param name="layerDepth">Layerdepth of ParallaxLayer</param>
        public ParallaxLayer(Camera2d camera, Vector2 layerDepth)
            : this(camera) {
            // The layerDepth argument becomes the Parallax factor passed to the camera's view
            // matrix; it is not a sprite depth value.
            this.Parallax = layerDepth;
        }

        /// <summary>
        /// Constructs a new ParallaxLayer
        /// </summary>
        /// <param name="layerDepth">Layerdepth of ParallaxLayer</param>
        /// <param name="spriteSortMode">SpriteSortMode of ParallaxLayer</param>
        /// <param name="blendState">BlendState of ParallaxLayer</param>
        public ParallaxLayer(Camera2d camera, Vector2 layerDepth, SpriteSortMode spriteSortMode, BlendState blendState)
            : this(camera, layerDepth) {
            this.SpriteSortMode = spriteSortMode;
            this.BlendState = blendState;
        }

        /// <summary>
        /// Add IParallaxable to ParallaxLayer.
        /// </summary>
        /// <param name="item">IParallaxable to add.</param>
        public void Add(IParallaxable item) {
            // Add records this layer on the item before storing it. Adding the same item twice
            // stores it twice, so it draws and updates twice per frame.
            item.ParallaxLayer = this;
            this.items.Add(item);
        }

        /// <summary>
        /// Get all enabled items.
        /// </summary>
        /// <returns>Enabled items.</returns>
        public List<IParallaxable> GetEnabledItems() {
            // Returns a new list each call, so changing the result does not change the layer's
            // items.
            return this.items.Where(item => item.Enabled).ToList();
        }

        /// <summary>
        /// Clear all the IParallaxable items held by this ParallaxLayer.
        /// </summary>
        public void Clear() {
            // Items keep their ParallaxLayer reference after Clear; only this layer's list is
            // emptied.
            this.items.Clear();
        }

        public void Draw(DrawContext context) {
            if (this.Visible) {
                // Each visible layer opens its own SpriteBatch Begin/End pair, so items are
                // transformed by this layer's parallax view matrix. An item must not call Begin
                // itself, because a batch is already open here.
                context.SpriteBatch.Begin(this.SpriteSortMode, this.BlendState, null, null, null, null, camera.GetViewMatrix(Parallax));

                // ToList copies the visible items first, so an item can change the layer's list
                // during Draw without breaking the loop.
                this.items.Where(item => item.Visible).ToList()
                    .ForEach(item => item.Draw(context));

                context.SpriteBatch.End();
            }
        }

        public void Update(UpdateContext context) {
            if (this.Enabled) {
                // As in Draw, ToList copies the enabled items first, so an item can change the
                // layer's list during Update without breaking the loop.
                this.items.Where(item => item.Enabled).ToList()
                    .ForEach(item => item.Update(context));
            }
        }
    }
}
