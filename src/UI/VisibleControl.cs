/*
 * Base for drawable controls: holds visibility, position, colours and a tag, makes each subclass
 * supply the Bounds rectangle used for mouse hit tests, and draws nothing by default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.UI
{
    public abstract class VisibleControl : CommonObject, IContextDrawable
    {
        public bool Visible { get; set; }
        public virtual Vector2 Position { get; set; }
        public Color ForeColor { get; set; }
        public virtual Color BackColor { get; set; }
        public virtual CommonObject Tag { get; set; }
        internal abstract Rectangle Bounds { get; }

        public virtual void Draw(DrawContext context)
        {
        }
    }
}
