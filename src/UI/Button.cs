using System;
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Ralvero.Common.UI {
    /// <summary>
    /// Class representing a instance of a button, which can have a discrete action.
    /// </summary>
    public class Button : ClickableControl {
        /// <summary>
        /// Get or set the default sprite of this button.
        /// </summary>
        protected Sprite Sprite {
            get;
            set;
        }

        /// <summary>
        /// Get or set the pressed sprite of this button.
        /// </summary>
        protected Sprite PressedSprite {
            get;
            set;
        }

        /// <summary>
        /// Get or set the hover sprite of this button.
        /// </summary>
        protected Sprite HoverSprite {
            get;
            set;
        }

        /// <summary>
        /// Get or set the background sprite of this button.
        /// </summary>
        protected Sprite BackgroundSprite {
            get;
            set;
        }

        public String Text {
            get;
            set;
        }

        public SpriteFont Font {
            get;
            set;
        }

        public override Color BackColor {
            // Without a background sprite, reads return White and writes are ignored.
            get { return BackgroundSprite != null ? BackgroundSprite.Color : Color.White; }
            set {
                if (BackgroundSprite != null) {
                    BackgroundSprite.Color = value;
                }
            }
        }

        /// <summary>
        /// Get or set the sound this button wil do, when clicked.
        /// </summary>
        [ContentSerializerIgnore]
        public Sound ClickedSound {
            get;
            set;
        }


        /// <summary>
        /// Get the bounds of this button.
        /// </summary>
        internal override Rectangle Bounds {
            get {
                // Hit testing uses only the main sprite. A larger background sprite is not
                // clickable outside it.
                return Sprite.Bounds;
            }
        }

        /// <summary>
        /// Get or set the current position of this button.
        /// </summary>
        public override Vector2 Position {
            get { return Sprite.Position; }
            set {
                // The background, pressed and hover sprites follow the main sprite, keeping them
                // aligned.
                if (this.BackgroundSprite != null) {
                    this.BackgroundSprite.Position = value;
                }

                if (this.PressedSprite != null) {
                    this.PressedSprite.Position = value;
                }

                if (this.HoverSprite != null) {
                    this.HoverSprite.Position = value;
                }

                Sprite.Position = value;
            }
        }

        /// <summary>
        /// Private contructor.
        /// Buttons needs a sprite to work, so this shouldn't be used.
        /// </summary>
        private Button() {
            // Always throws. A Button cannot exist without a main sprite.
            throw new NotImplementedException("Buttons have to have sprites. Sorry.");
        }

        /// <summary>
        /// Constructs a new Button.
        /// </summary>
        /// <param name="sprite">This standard/main sprite of the button.</param>
        public Button(Sprite sprite) {
            // Visible is set to true here. Enabled is not set in this constructor.
            this.isPressed = false;
            this.isHoveredOver = false;

            this.Sprite = sprite;
            this.Visible = true;
        }

        /// <summary>
        /// Constructs a new Button.
        /// </summary>
        /// <param name="sprite">This standard/main sprite of the button.</param>
        /// <param name="backgroundSprite">Background sprite of the button.</param>
        /// <param name="pressedSprite">Pressed sprite of the button.</param>
        /// <param name="hoverSprite">Hover sprite of the button.</param>
        public Button(Sprite sprite, Sprite backgroundSprite = null, Sprite pressedSprite = null, Sprite hoverSprite = null)
            : this(sprite) {

            // Draw shows the pressed sprite while pressed and the hover sprite while hovered.
            this.PressedSprite = pressedSprite;
            this.HoverSprite = hoverSprite;
            this.BackgroundSprite = backgroundSprite;
        }

        /// <summary>
        /// Constructs a new Button.
        /// </summary>
        /// <param name="sprite">This standard/main sprite of the button.</param>
        /// <param name="text">Text of the button.</param>
        /// <param name="font">Font of the text.</param>
        /// <param name="backgroundSprite">Background sprite of the button.</param>
        /// <param name="pressedSprite">Pressed sprite of the button.</param>
        /// <param name="hoverSprite">Hover sprite of the button.</param>
        public Button(Sprite sprite, string text, SpriteFont font, Sprite backgroundSprite = null, Sprite pressedSprite = null, Sprite hoverSprite = null)
            : this(sprite, backgroundSprite, pressedSprite, hoverSprite) {

            this.Text = text;
            this.Font = font;
        }

        /// <summary>
        /// Plays the clicked sound, if any, when the button is clicked.
        /// </summary>
        protected internal override void WasClicked(Point position) {
            base.WasClicked(position);

            if (this.Visible && this.ClickedSound != null) this.ClickedSound.Play();
        }

        public override void Draw(DrawContext context) {
            if (this.Visible) {
                // Drawing order is background, then main sprite, then text, so each draws on top
                // of the one before. The main sprite gives way to the pressed or hover sprite.
                if (this.BackgroundSprite != null) this.BackgroundSprite.Draw(context);

                if (this.isPressed && this.PressedSprite != null) this.PressedSprite.Draw(context);
                else if (this.isHoveredOver && this.HoverSprite != null) this.HoverSprite.Draw(context);
                else this.Sprite.Draw(context);

                if (!String.IsNullOrEmpty(this.Text) && this.Font != null) {
                    Vector2 textSize = this.Font.MeasureString(Text);
                    Vector2 spriteSize = new Vector2(Bounds.Width, Bounds.Height);
                    // Centres the text in the sprite bounds. For a 100x40 sprite and 60x20 text,
                    // the offset from Position is (20,10).
                    Vector2 textPosition = Position + Vector2.Divide(spriteSize, 2f) - Vector2.Divide(textSize, 2f);
                    context.SpriteBatch.DrawString(
                        this.Font, 
                        this.Text, 
                        textPosition, 
                        Color.White
                    );
                }
            }
        }
    }
}
