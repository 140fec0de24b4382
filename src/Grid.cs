using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ralvero.Common {
    /// <summary>
    /// Class representing a grid. Can be used to store items, and to hold information about each item.
    /// </summary>
    /// <remarks>
    /// To be able to index in the grid, use this Grid[x, y]. 
    /// </remarks>
    public class Grid : CommonObject {
        /// <summary>
        /// Constructs a new Grid
        /// </summary>
        /// <param name="width">Width of the Grid</param>
        /// <param name="height">Height of the Grid</param>
        public Grid(int width, int height)
            : this() {
            // The cells are stored as rows, ItemContainers[y][x], which is why every indexer takes
            // x first and uses y first.
            this.Width = width;
            this.Height = height;

            // Create the grid space
            for (int y = 0; y < this.Height; y++) {
                this.ItemContainers.Add(new List<GridItemContainer>());
                for (int x = 0; x < this.Width; x++) {
                    this.ItemContainers[y].Add(new GridItemContainer());
                }
            }
        }

        /// <summary>
        /// Private constructor used by Serialization in Content Pipeline.
        /// </summary>
        private Grid() {
            // Creates the row list only. A grid built this way has Width and Height of 0 until
            // they are filled in.
            this.ItemContainers = new List<List<GridItemContainer>>();
        }
        
        /// <summary>
        /// Get the total capacity of the Grid. Example: Width * Height is 5 * 5, the capacitiy will be 25.
        /// </summary>
        public int Capacity {
            // For example, a 5 by 4 grid has a capacity of 20.
            get { return this.Width * this.Height; }
        }

        /// <summary>
        /// Get how many grid space are empty.
        /// </summary>
        public int EmptyGridCount {
            // Counts cells one by one on every read, so it costs Width * Height each time.
            get {
                int emptyCount = 0;

                for (int y = 0; y < this.Height; y++) {
                    for (int x = 0; x < this.Width; x++) {
                        if (this.ItemContainers[y][x].IsEmpty) emptyCount++;
                    }
                }

                return emptyCount;
            }
        }
        
        /// <summary>
        /// Get or set the width of the Grid. Can't be modified after creation.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Get or set the height of the Grid. Can't be modified after creation.
        /// </summary>
        public int Height { get; private set; }
        
        /// <summary>
        /// Get or set the item containers of this Grid.
        /// </summary>
        protected List<List<GridItemContainer>> ItemContainers { get; private set; }

        /// <summary>
        /// Gets an item at a location determined by x and y.
        /// </summary>
        /// <param name="x">Position on x-axis.</param>
        /// <param name="y">Position on y-axis.</param>
        /// <returns>Item at x and y, or null if no item is there.</returns>
        public virtual IGridItem this[int x, int y] {
            get {
                // No bounds check here. Coordinates outside the grid throw
                // ArgumentOutOfRangeException from the list.
                if (!ItemContainers[y][x].IsEmpty) return ItemContainers[y][x].Item;
                return null;
            }
        }

        /// <summary>
        /// Gets an item at a location determined by a Point.
        /// </summary>
        /// <param name="location">Location of the item.</param>
        /// <returns>Item at location($x, $y), or null if no item is there.</returns>
        public virtual IGridItem this[Point location] {
            get {
                if (!ItemContainers[location.Y][location.X].IsEmpty) return ItemContainers[location.Y][location.X].Item;
                return null;
            }
        }
        
        /// <summary>
        /// Add an IGridItem item to this Grid. Item will be added to the first empty grid space.
        /// </summary>
        /// <param name="item">Item to add to this Grid.</param>
        public void Add(IGridItem item) {
            // Fills the first empty cell in row order. In a 3-wide grid with (0,0) and (1,0)
            // taken, the item goes to (2,0).
            if (EmptyGridCount > 0) {
                for (int y = 0; y < this.Height; y++) {
                    for (int x = 0; x < this.Width; x++) {
                        GridItemContainer container = this.ItemContainers[y][x];
                        if (container.IsEmpty) {
                            container.SetItem(item, this, new Point(x, y));

                            return;
                        }
                    }
                }
            } else {
                // A full grid throws instead of growing.
                throw new ArgumentOutOfRangeException(
                    "Error: Can't add a new GridItem to this Grid. Grid is full!"
                );
            }
        }

        /// <summary>
        /// Add an IGridItem item to this Grid. Item will then be added to the specified location.
        /// </summary>
        /// <param name="item">Item to add to this Grid</param>
        /// <param name="location">Desired location for this </param>
        public void Add(IGridItem item, Point location) {
            Add(item, location.X, location.Y);
        }

        /// <summary>
        /// Add an IGridItem item to this Grid. Item will then be added to the specified location.
        /// </summary>
        /// <param name="item">Item to add to this Grid</param>
        /// <param name="location">Desired location for this </param>
        public void Add(IGridItem item, int x, int y) {
            // Coordinates outside the grid throw from the list before the occupancy check runs.
            GridItemContainer container = ItemContainers[y][x];

            if (container.IsEmpty) {
                container.SetItem(item, this, new Point(x, y));
            } else {
                // Adding to an occupied cell throws; it never replaces the existing item.
                throw new AccessViolationException(
                    "Error: Can't add an item here. An item already exists in this position!"
                );
            }
        }

        /// <summary>
        /// Remove an item from this Grid.
        /// </summary>
        /// <param name="item">Item you want to remove from this Grid.</param>
        public void Remove(IGridItem item) {
            // Uses the item's stored Location, which SetItem keeps up to date. An item that was
            // never added has whatever Location it started with.
            Remove(item.Location.X, item.Location.Y);
        }

        /// <summary>
        /// Remove an item from this Grid.
        /// </summary>
        /// <param name="location">Location of item you want to remove.</param>
        public void Remove(Point location) {
            Remove(location.X, location.Y);
        }

        /// <summary>
        /// Remove an item from this Grid.
        /// </summary>
        /// <param name="x">Position on x-axis</param>
        /// <param name="y">Position on y-aixs</param>
        public void Remove(int x, int y) {
            // Only an empty cell is reported this way. Out-of-range coordinates still throw
            // ArgumentOutOfRangeException.
            try {
                ItemContainers[y][x].ClearItem();
            } catch (NullReferenceException e) {
                throw new NullReferenceException(
                    "Error: Can't remove the item at this position, because the supplied position does not have an item!",
                    e
                );
            }
        }

        /// <summary>
        /// Get an adjacent item relative to supplied item and it's location.
        /// </summary>
        /// <param name="item">Item you want to check location for.</param>
        /// <param name="location">Which location you want to check for the supplied item.</param>
        /// <returns>Returns an item at supplied location and relative to the item, or null if no item exists there..</returns>
        public IGridItem GetAdjacentItem(IGridItem item, GridItemLocation location) {
            Point adjacentLocation;

            switch (location) {
                // An unhandled direction returns null. This also lets the compiler see that
                // adjacentLocation is always assigned below.
                default: return null;
                // Top
                case GridItemLocation.Up:
                    // Y grows downward, so Up means y - 1.
                    adjacentLocation = new Point(item.Location.X, item.Location.Y - 1);
                    break;

                // Right
                case GridItemLocation.Right:
                    adjacentLocation = new Point(item.Location.X + 1, item.Location.Y);
                    break;

                // Down
                case GridItemLocation.Down:
                    adjacentLocation = new Point(item.Location.X, item.Location.Y + 1);
                    break;

                // Left
                case GridItemLocation.Left:
                    adjacentLocation = new Point(item.Location.X - 1, item.Location.Y);
                    break;

                // Top-right
                case GridItemLocation.RightUp:
                    adjacentLocation = new Point(item.Location.X + 1, item.Location.Y - 1);
                    break;

                // Down-right
                case GridItemLocation.RightDown:
                    adjacentLocation = new Point(item.Location.X + 1, item.Location.Y + 1);
                    break;

                // Down-left
                case GridItemLocation.LeftDown:
                    adjacentLocation = new Point(item.Location.X - 1, item.Location.Y + 1);
                    break;


                // Top-left
                case GridItemLocation.LeftUp:
                    adjacentLocation = new Point(item.Location.X - 1, item.Location.Y - 1);
                    break;
            }

            // Neighbours that would fall off the edge return null instead of throwing. For
            // example, Left of (0,2) gives null.
            if (adjacentLocation.X < Width && adjacentLocation.X >= 0
                && adjacentLocation.Y < Height && adjacentLocation.Y >= 0) {
                return this[adjacentLocation];
            }

            return null;
        }

        /// <summary>
        /// Gets all non-diagonal items relative to the supplied item.
        /// </summary>
        /// <param name="item">Item you want to check adjacent for.</param>
        /// <returns>A list of non-diagonal items. Note that the items can be return null if no items are there.</returns>
        public List<IGridItem> GetAdjacentNonDiagonalItem(IGridItem item) {
            // Always four entries, in the order Right, Down, Left, Up. A null entry means an empty
            // cell or the grid edge.
            return new List<IGridItem>() {
                GetAdjacentItem(item, GridItemLocation.Right),
                GetAdjacentItem(item, GridItemLocation.Down),
                GetAdjacentItem(item, GridItemLocation.Left),
                GetAdjacentItem(item, GridItemLocation.Up)
            };
        }

        /// <summary>
        /// Gets all items, including diagonal items relative to the supplied item.
        /// </summary>
        /// <param name="item">Item you want to check adjacent for.</param>
        /// <returns>A list of all adjancent items, including the diagonal items. Note that the items can be null if no items are there.</returns>
        public List<IGridItem> GetAllAdjacentItems(IGridItem item) {
            // Always eight entries, going clockwise from RightUp. The positions are fixed, so an
            // index identifies the direction.
            return new List<IGridItem>() {
                GetAdjacentItem(item, GridItemLocation.RightUp),
                GetAdjacentItem(item, GridItemLocation.Right),
                GetAdjacentItem(item, GridItemLocation.RightDown),
                GetAdjacentItem(item, GridItemLocation.Down),
                GetAdjacentItem(item, GridItemLocation.LeftDown),
                GetAdjacentItem(item, GridItemLocation.Left),
                GetAdjacentItem(item, GridItemLocation.LeftUp),
                GetAdjacentItem(item, GridItemLocation.Up)
            };
        }
    }
}
