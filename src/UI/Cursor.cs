/*
 * Draws a mouse pointer. Pointers maps each CursorType to a sprite asset and SelectedPointer
 * chooses among them; Update moves the chosen sprite to the current mouse position and Draw draws
 * it. Both do nothing when Pointers, the chosen entry or its container is null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common.UI
{
    public class Cursor : CommonObject, IContextDrawable, IContextUpdatable
    {
        private CursorType selectedPointer;

        public Dictionary<CursorType, Asset<Sprite>> Pointers { get; set; }

        /// <summary>
        /// An entry that is null keeps the previous choice. Enabled and Visible are cleared during
        /// the change and then put back, so the setter leaves both as it found them.
        /// </summary>
        public CursorType SelectedPointer
        {
            set
            {
                bool enabled = this.Enabled;
                bool visible = this.Visible;

                Enabled = false;
                Visible = false;

                if (Pointers != null && Pointers[value] != null)
                {
                    selectedPointer = value;
                }

                Enabled = enabled;
                Visible = visible;
            }
        }

        public Cursor()
        { }

        [ContentSerializerIgnore]
        public bool Enabled { get; set; }

        [ContentSerializerIgnore]
        public bool Visible { get; set; }

        public void Update(UpdateContext context)
        {
            if (Pointers != null && Pointers[selectedPointer] != null && Pointers[selectedPointer].AssetContainer != null)
            {
                Pointers[selectedPointer].AssetContainer.Position = new Vector2(context.Input.CurrentMouseState.X, context.Input.CurrentMouseState.Y);
            }
        }

        public void Draw(DrawContext context)
        {
            if (Pointers != null && Pointers[selectedPointer] != null && Pointers[selectedPointer].AssetContainer != null)
            {
                Pointers[selectedPointer].AssetContainer.Draw(context);
            }
        }
    }
}
