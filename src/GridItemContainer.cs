using System;
using Microsoft.Xna.Framework;

namespace Ralvero.Common {
    /// <summary>
    /// Class representing a type of container for IGridItem.
    /// </summary>
    public class GridItemContainer : CommonObject {
        /// <summary>
        /// Constructs an empty GridItemContainer.
        /// </summary>
        public GridItemContainer() {
            this.Item = null;
        }

        /// <summary>
        /// Constructs a new GridItemContainer with an initial item in it.
        /// </summary>
        /// <param name="item">Item you want to store in this container.</param>
        public GridItemContainer(IGridItem item) {
            this.Item = item;
        }
        
        /// <summary>
        /// Get the item stored in this container, or null if no item is stored.
        /// </summary>
        public IGridItem Item { get; private set; }

        /// <summary>
        /// Get if who is empty of an item.
        /// </summary>
        public bool IsEmpty {
            get { return Item == null; }
        }

        /// <summary>
        /// Set the item in this container.
        /// </summary>
        /// <param name="item">Item you want to store</param>
        /// <param name="parent">Grid owning the item.</param>
        /// <param name="location">Location of item.</param>
        public void SetItem(IGridItem item, Grid parent, Point location) {
            // Sets the item's back-references as well. A null item throws here, after Item has
            // already been set.
            this.Item = item;
            this.Item.Parent = parent;
            this.Item.Location = location;
        }

        /// <summary>
        /// Clear the item from this container.
        /// </summary>
        public void ClearItem() {
            if (Item != null) {
                this.Item.Parent = null;
                // (-1,-1) marks an item that is not in any grid. A later Grid.Remove(item) with it
                // would index out of range.
                this.Item.Location = new Point(-1, -1);

                this.Item = null;
            } else {
                // Clearing an empty container throws. Grid.Remove relies on this to report a
                // missing item.
                throw new NullReferenceException(
                    "Error: Can't clear a container, because the container was already empty"
                );
            }
        }
    }
}
