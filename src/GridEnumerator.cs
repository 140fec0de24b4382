using System;
using System.Collections;
using System.Collections.Generic;

namespace Ralvero.Common {
    /// <summary>
    /// Class to derive from when wanting to enumerate a grid. Warning, only returns the items which are there.
    /// </summary>
    public class GridEnumerator : IEnumerator {
        /// <summary>
        /// Starts before the first item, so Current is invalid until MoveNext has been called.
        /// </summary>
        private int position = -1;
        private List<IGridItem> gridItems; 

        /// <summary>
        /// Construts a new GridEnumerator.
        /// </summary>
        /// <param name="grid">Grid you want to enumerate</param>
        public GridEnumerator(Grid grid) {
            // Takes a snapshot in row order (y outer, x inner) and skips empty cells. Later
            // changes to the grid do not affect this enumeration.
            gridItems = new List<IGridItem>();

            // Collect all the items
            for (int y = 0; y < grid.Height; y++) {
                for(int x = 0; x < grid.Width; x++) {
                    if (grid[x, y] != null) gridItems.Add(grid[x, y]);
                }
            }
        }

        /// <summary>
        /// Return the current object.
        /// </summary>
        object IEnumerator.Current {
            get { return Current; }
        }

        /// <summary>
        /// Get the current grid item.
        /// </summary>
        public IGridItem Current {
            get {
                try {
                    return gridItems[position];
                } catch (ArgumentOutOfRangeException e) {
                    // A Current read before MoveNext or after the end throws
                    // InvalidOperationException, as the IEnumerator contract expects.
                    throw new InvalidOperationException(
                        "Error: Index was out of range",
                        e
                    );
                }
            }
        }

        /// <summary>
        /// Moves to the next item
        /// </summary>
        /// <returns>True if this item contains an item.</returns>
        public bool MoveNext() {
            // Past the end, position keeps rising, but every later call still returns false.
            position++;
            return (position < gridItems.Count);
        }

        /// <summary>
        /// Resets back.
        /// </summary>
        public void Reset() {
            position = -1;
        }
    }
}
