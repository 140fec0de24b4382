using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Ralvero.Common.UI {
    /// <summary>
    /// A class representing a row in a list.
    /// A ListRow is a special VisibleControl. This class holds it's own methods for drawing and updating, and should override all VisibleControl method it's supposed to..
    /// </summary>
    public class ListRow : VisibleControl, IContextUpdatable {
        /// <summary>
        /// Nothing shown here reads Enabled, and Update does nothing by itself.
        /// </summary>
        public bool Enabled {
            get;
            set;
        }

        /// <summary>
        /// Get or set if this ListRow should take all available x-space, or not.
        /// </summary>
        public bool AutoWidth {
            get; set;
        }

        /// <summary>
        /// Get or set all the VisibleControls belonging to this ListRow.
        /// </summary>
        public List<ListColumn> Controls {
            get;
            set;
        }

        /// <summary>
        /// Construct a new ListRow.
        /// </summary>
        public ListRow() {
            this.Controls = new List<ListColumn>();
        }

        /// <summary>
        /// Get the bounds of this ListRow: its position, as wide as its columns.
        /// </summary>
        internal override Rectangle Bounds {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Controls.Sum(c => c.Width), 0); }
        }

        public override void Draw(DrawContext context) {
            // Draws only what VisibleControl draws. The column controls are not drawn here.
            base.Draw(context);
        }

        public virtual void Update(UpdateContext context) {
            
        }
    }
}
