using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.UI {
    /// <summary>
    /// Class representing a instance of a label.
    /// A label is a control, which contains text, and possible do nothing other. It has no background. 
    /// </summary>
    public class Label : VisibleControl {
        /// <summary>
        /// Controls the font of this Label.
        /// </summary>
        [ContentSerializerIgnore]
        public SpriteFont Font {
            get; set;
        }

        /// <summary>
        /// Only the asset name is serialized; Font itself is ignored. The font must be loaded from
        /// this name before drawing or measuring.
        /// </summary>
        public string FontAsset { get; set; }

        /// <summary>
        /// Controls the text of this Label.
        /// </summary>
        public virtual string Text {
            get; set;
        }

        /// <summary>
        /// Get the bonds of this label.
        /// </summary>
        internal override Rectangle Bounds {
            get {
                // Measured again on every access. A null Font or Text throws.
                Vector2 textSize = Font.MeasureString(Text);
                return new Rectangle((int)Position.X, (int)Position.Y, (int)textSize.X, (int)textSize.Y);
            }
        }

        public override void Draw(DrawContext context) {
            // Draws without scaling, so it matches the size reported by Bounds.
            if (Visible) context.SpriteBatch.DrawString(this.Font, this.Text, this.Position, this.ForeColor);
        }
    }
}
