/*
 * Lays out UI controls in a grid of fixed-width columns and rows of equal height, with an optional
 * header row and optional up and down buttons that scroll a window of rows. Update does the
 * layout: it places each control in its cell by the column's alignments, hides rows outside the
 * window, and stacks the visible rows by verticalSpacing below Position. Draw then draws the
 * header and the rows in the window. The mouse methods inherited from ClickableControl pass hover,
 * press and release on to the scroll buttons and the visible clickable controls. Columns must be
 * added before rows, since each row is sized to the column count when it is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Ralvero.Common.Asset;

namespace Ralvero.Common.UI
{
    /// <summary>
    /// Width in pixels and alignment for one column. In ListControl.Update, HorizontalAlign chooses
    /// a control's y offset inside its row (Top, Center, Bottom) and VerticalAlign its x offset
    /// inside the column (Left, Center, Right).
    /// </summary>
    public class ListColumn : CommonObject
    {
        public int Width { get; set; }
        public HoritontalAlignment HorizontalAlign { get; set; }
        public VerticalAlignment VerticalAlign { get; set; }

        /// <summary>
        /// The defaults of Top and Left put each control at its cell's top-left corner.
        /// </summary>
        public ListColumn(int width)
        {
            Width = width;
            HorizontalAlign = HoritontalAlignment.Top;
            VerticalAlign = VerticalAlignment.Left;
        }

        public ListColumn(int width, HoritontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
            : this(width)
        {
            HorizontalAlign = horizontalAlignment;
            VerticalAlign = verticalAlignment;
        }
    }

    /// <summary>
    /// Base for controls that react to the mouse. A press (IsClicked) sets isPressed and raises
    /// OnClick, and the release (WasClicked) clears it and raises OnClicked. A hidden control
    /// ignores press, release and hover, but IsMouseNotHover still clears both flags on it.
    /// </summary>
    public abstract class ClickableControl : VisibleControl
    {
        protected bool isPressed;
        protected bool isHoveredOver;

        public event EventHandler<EventArgs> OnClick;
        public event EventHandler<EventArgs> OnClicked;

        protected ClickableControl()
        { }

        protected internal virtual void WasClicked(Point position)
        {
            if (Visible)
            {
                isPressed = false;

                if (OnClicked != null && Visible)
                {
                    OnClicked(this, new EventArgs());
                }
            }
        }

        protected internal virtual void IsClicked(Point position)
        {
            if (Visible)
            {
                isPressed = true;

                if (OnClick != null && Visible)
                {
                    OnClick(this, new EventArgs());
                }
            }
        }

        protected internal virtual void IsMouseHover(Point position)
        {
            if (Visible)
            {
                isHoveredOver = true;
            }
        }

        protected internal virtual void IsMouseNotHover()
        {
            isHoveredOver = false;
            isPressed = false;
        }
    }

    public class ListControl : ClickableControl, IContextDrawable, IContextUpdatable
    {
        public bool HasHeader { get; set; }
        public bool ShowScrollButtons { get; set; }

        /// <summary>
        /// verticalSpacing is the height of one row in pixels. scrollIndex is the number of body
        /// rows scrolled past.
        /// </summary>
        private int verticalSpacing;
        private int scrollIndex;

        /// <summary>
        /// The number of rows that fit in Height at verticalSpacing each, capped at the row count,
        /// with a header row counted among them. Height 100 and spacing 20 give 5, or 3 if only 3
        /// rows exist. A Height of 0 means no limit and gives every row.
        /// </summary>
        private int RowsToDraw
        {
            get 
            { 
                int count = this.Height / this.verticalSpacing;

                if (Rows.Count < count || Height == 0)
                {
                    return Rows.Count;
                }

                return count;
            }
        }

        private List<ListColumn> Columns { get; set; }
        private List<List<VisibleControl>> Rows { get; set; }

        /// <summary>
        /// Builds a new flat list of every control, row by row and header first. Adding to or
        /// removing from it does not change the rows.
        /// </summary>
        public List<VisibleControl> Controls
        {
            get
            {
                List<VisibleControl> controls = new List<VisibleControl>();
                this.Rows.ForEach(row => row.ForEach(c => controls.Add(c)));
                return controls;
            }
        }

        internal override Rectangle Bounds
        {
            get 
            {
                // The scroll buttons sit outside the rows, so the hit test takes them in when they
                // are shown.
                Rectangle bounds = new Rectangle((int)Position.X, (int)Position.Y, Width, Height);

                if (ShowScrollButtons && ButtonScrollUp != null && ButtonScrollDown != null)
                {
                    bounds = Rectangle.Union(bounds, Rectangle.Union(ButtonScrollUp.Bounds, ButtonScrollDown.Bounds));
                }

                return bounds;
            }
        }

        /// <summary>
        /// Height divided by verticalSpacing sets how many rows show, and the scroll buttons sit
        /// just past Width on the right.
        /// </summary>
        public int Height { get; set; }
        public int Width { get; set; }

        public bool Enabled { get; set; }

        internal Button ButtonScrollUp { get; set; }
        internal Button ButtonScrollDown { get; set; }


        /// <summary>
        /// Creates no scroll buttons and no columns and leaves Width and Height at 0, so RowsToDraw
        /// returns every row until Height is set.
        /// </summary>
        public ListControl(Vector2 position, int verticalSpacing)
        {
            this.verticalSpacing = verticalSpacing;
            scrollIndex = 0;
            Position = position;
            Rows = new List<List<VisibleControl>>();
            Columns = new List<ListColumn>();
            ShowScrollButtons = false;
        }

        public ListControl(Vector2 position, int verticalSpacing, bool showScrollButtons) 
        {
            this.verticalSpacing = verticalSpacing;
            scrollIndex = 0;
            Position = position;
            Rows = new List<List<VisibleControl>>();
            Columns = new List<ListColumn>();
            ShowScrollButtons = showScrollButtons;
        }

        /// <summary>
        /// upButtonSprites and downButtonSprites must each hold 1 to 3 content paths, or
        /// CreateButtons throws ArgumentException. Both buttons are created even when
        /// showScrollButtons is false, but they are hooked to the scroll handlers and placed only
        /// when it is true.
        /// </summary>
        public ListControl(Vector2 position, int verticalSpacing, int numberOfColumns, ContentManager contentManager, string[] upButtonSprites, string[] downButtonSprites, int width, int height, bool showScrollButtons)
            : this(position, verticalSpacing, showScrollButtons)
        {
            CreateButtons(contentManager, upButtonSprites, downButtonSprites);

            Width = width;
            Height = height;

            if (ShowScrollButtons)
            {
                ButtonScrollUp.OnClicked += new EventHandler<EventArgs>(ScrollUp_OnClicked);
                ButtonScrollDown.OnClicked += new EventHandler<EventArgs>(ScrollDown_OnClicked);
                ButtonScrollUp.Position = new Vector2(Position.X + Width, Position.Y);
                ButtonScrollDown.Position = new Vector2(Position.X + Width, Position.Y + Height);
            }

            // Columns share Width equally by integer division, so Width 301 over 3 columns gives
            // three columns of 100. With numberOfColumns 0 no column is added and no division
            // happens.
            for (int i = 0; i < numberOfColumns; i ++)
            {
                AddColumn(Width / numberOfColumns);
            }
        }

        void ScrollUp_OnClicked(object sender, EventArgs e)
        {
            if (scrollIndex > 0)
            {
                scrollIndex--;
            }
        }

        /// <summary>
        /// Stops once the window reaches the last row: with 10 rows and RowsToDraw 5, scrollIndex
        /// can rise to 5, and the window then ends at row 9.
        /// </summary>
        void ScrollDown_OnClicked(object sender, EventArgs e)
        {
            if (scrollIndex < Rows.Count - RowsToDraw)
            {
                scrollIndex++;
            }
        }

        /// <summary>
        /// The header row is always drawn. Body rows run from scrollIndex plus the header offset up
        /// to scrollIndex plus RowsToDraw, so the header takes one of the RowsToDraw places. With a
        /// header, RowsToDraw 5 and scrollIndex 2, Draw shows the header and rows 3 to 6.
        /// </summary>
        public override void Draw(DrawContext context)
        {
            if (Visible)
            {
                int start = HasHeader ? 1 : 0;

                if (HasHeader)
                {
                    Rows[0].ForEach(control => control.Draw(context));
                }

                for (int i = scrollIndex + start; i < RowsToDraw + scrollIndex; i ++)
                {
                    Rows[i].ForEach(control => control.Draw(context));
                }

                if (ShowScrollButtons)
                {
                    if (ButtonScrollUp != null && ButtonScrollDown != null)
                    {
                        ButtonScrollUp.Draw(context);
                        ButtonScrollDown.Draw(context);
                    }
                }
            }
        }

        /// <summary>
        /// Must run after rows, columns, Position or scrollIndex change, because it sets the
        /// Position and Visible of every control in the window, which drawing and the hit tests
        /// rely on. The header is laid out on its own line at Position.Y, and body rows fill the
        /// lines below it.
        /// </summary>
        public virtual void Update(UpdateContext context)
        {
            int xOffset = 0;
            int yOffset = 0;
            int columnOffset = 0;
            int index = HasHeader ? 1 : 0;
            int iterStart = HasHeader ? 1 : 0;

            if (HasHeader)
            {
                for (int i = 0; i < Columns.Count; i ++)
                {
                    // The distance from the Bounds origin to Position. It is added to each offset
                    // so that the alignment is worked out on the Bounds rectangle.
                    int controlX = (int)Rows[0][i].Position.X - Rows[0][i].Bounds.X;
                    int controlY = (int)Rows[0][i].Position.Y - Rows[0][i].Bounds.Y;

                    switch (Columns[i].HorizontalAlign)
                    {
                        case HoritontalAlignment.Top:
                            {
                                yOffset = controlY;
                            }
                            break;

                        case HoritontalAlignment.Center:
                            {
                                // The header centres as the body rows of the same column do.
                                yOffset = verticalSpacing / 2 - Rows[0][i].Bounds.Height / 2 + controlY;
                            }
                            break;

                        case HoritontalAlignment.Bottom:
                            {
                                yOffset = verticalSpacing - Rows[0][i].Bounds.Height + controlY;
                            }
                            break;
                    }

                    switch (Columns[i].VerticalAlign)
                    {
                        case VerticalAlignment.Left:
                            {
                                xOffset = controlX;
                            }
                            break;

                        case VerticalAlignment.Center:
                            {
                                // For example, column width 100 and bounds width 40 give 50 - 20 =
                                // 30, plus controlX.
                                xOffset = Columns[i].Width / 2 - Rows[0][i].Bounds.Width / 2 + controlX;
                            }
                            break;

                        case VerticalAlignment.Right:
                            {
                                // Puts the bounds' right edge on the column's right edge, so width
                                // 100 and bounds 40 give 60, plus controlX.
                                xOffset = Columns[i].Width - Rows[0][i].Bounds.Width + controlX;
                            }
                            break;
                    }

                    Rows[0][i].Position = new Vector2(Position.X + columnOffset + xOffset, Position.Y + yOffset);
                    // columnOffset sums the widths of the columns already placed, so column i
                    // starts at Position.X plus the widths of columns 0 to i - 1.
                    columnOffset += Columns[i].Width;
                }

                // Cleared so the body rows start again from the left edge.
                columnOffset = 0;
                xOffset = 0;
                yOffset = 0;
            }

            for (int j = iterStart; j < Rows.Count; j ++)
            {
                for (int i = 0; i < Columns.Count; i ++)
                {
                    // Rows outside the scroll window, the rows that Draw draws, are hidden so that
                    // the hover and click tests below skip them.
                    if (j < scrollIndex + iterStart)
                    {
                        // Hidden rows skip the layout below, so they keep their last Position and
                        // add nothing to columnOffset.
                        Rows[j][i].Visible = false;
                        continue;
                    }
                    else if (j >= (scrollIndex + RowsToDraw))
                    {
                        Rows[j][i].Visible = false;
                        continue;
                    }
                    else
                    {
                        Rows[j][i].Visible = true;
                    }

                    int controlX = (int)Rows[j][i].Position.X - Rows[j][i].Bounds.X;
                    int controlY = (int)Rows[j][i].Position.Y - Rows[j][i].Bounds.Y;

                    switch (Columns[i].HorizontalAlign)
                    {
                        case HoritontalAlignment.Top:
                            {
                                yOffset = controlY;
                            }
                            break;

                        case HoritontalAlignment.Center:
                            {
                                // For example, spacing 20 and bounds height 10 place the control
                                // 10 - 5 = 5 below the row's top, plus controlY.
                                yOffset = this.verticalSpacing / 2 - Rows[j][i].Bounds.Height / 2 + controlY;
                            }
                            break;

                        case HoritontalAlignment.Bottom:
                            {
                                yOffset = verticalSpacing - Rows[j][i].Bounds.Height + controlY;
                            }
                            break;
                    }

                    switch (Columns[i].VerticalAlign)
                    {
                        case VerticalAlignment.Left:
                            {
                                xOffset = controlX;
                            }
                            break;

                        case VerticalAlignment.Center:
                            {
                                xOffset = Columns[i].Width / 2 - Rows[j][i].Bounds.Width / 2 + controlX;
                            }
                            break;

                        case VerticalAlignment.Right:
                            {
                                xOffset = Columns[i].Width - Rows[j][i].Bounds.Width + controlX;
                            }
                            break;
                    }

                    // Only rows inside the window advance index.
                    Rows[j][i].Position = new Vector2(Position.X + columnOffset + xOffset, Position.Y + (verticalSpacing * index) + yOffset);
                    columnOffset += Columns[i].Width;
                    // Cleared per cell so no offset carries over into the next column.
                    xOffset = 0;
                    yOffset = 0;
                }

                // With a header, spacing 20 and scrollIndex 2, rows 1 and 2 are hidden, and row 3
                // is placed with index 1 at Position.Y + 20 + yOffset.
                if (j >= scrollIndex + iterStart && j < scrollIndex + RowsToDraw)
                {
                    index++;
                }

                columnOffset = 0;
                xOffset = 0;
                yOffset = 0;
            }

            // Repositioned on every update so the buttons follow changes to Position, Width or
            // Height.
            if (ShowScrollButtons)
            {
                ButtonScrollUp.Position = new Vector2(Position.X + Width, Position.Y);
                ButtonScrollDown.Position = new Vector2(Position.X + Width, Position.Y + Height);
            }
        }

        /// <summary>
        /// One path makes a button from a single sprite. Two or three paths use Button's
        /// four-sprite constructor with the remaining slots null. Any other count, zero included,
        /// throws ArgumentException.
        /// </summary>
        private void CreateButtons(ContentManager contentManager, string[] upButtonSprites, string[] downButtonSprites)
        {
            if (upButtonSprites.Length == 1)
            {
                ButtonScrollUp = new Button(contentManager.Load<Sprite>(upButtonSprites[0]));
            }
            else if (upButtonSprites.Length == 2)
            {
                ButtonScrollUp = new Button(contentManager.Load<Sprite>(upButtonSprites[0]), contentManager.Load<Sprite>(upButtonSprites[1]), null, null);
            }
            else if (upButtonSprites.Length == 3)
            {
                ButtonScrollUp = new Button(contentManager.Load<Sprite>(upButtonSprites[0]), contentManager.Load<Sprite>(upButtonSprites[1]), contentManager.Load<Sprite>(upButtonSprites[2]), null);
            }
            else
            {
                throw new ArgumentException("Can't create up button! Incorrect number of sprites provided!");
            }

            if (downButtonSprites.Length == 1)
            {
                ButtonScrollDown = new Button(contentManager.Load<Sprite>(downButtonSprites[0]));
            }
            else if (downButtonSprites.Length == 2)
            {
                ButtonScrollDown = new Button(contentManager.Load<Sprite>(downButtonSprites[0]), contentManager.Load<Sprite>(downButtonSprites[1]), null, null);
            }
            else if (downButtonSprites.Length == 3)
            {
                ButtonScrollDown = new Button(contentManager.Load<Sprite>(downButtonSprites[0]), contentManager.Load<Sprite>(downButtonSprites[1]), contentManager.Load<Sprite>(downButtonSprites[2]), null);
            }
            else
            {
                throw new ArgumentException("Can't create down button! Incorrect number of sprites provided!");
            }
        }

        public void AddColumn(int width)
        {
            Columns.Add(new ListColumn(width));
        }

        public void AddColumn(int width, HoritontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            Columns.Add(new ListColumn(width, horizontalAlignment, verticalAlignment));
        }

        /// <summary>
        /// rowControls must supply at least one control per current column, and controls past the
        /// column count are not stored. Update indexes every row by column, so columns added after
        /// rows leave the earlier rows too short.
        /// </summary>
        public void AddRow(params VisibleControl[] rowControls)
        {
            List<VisibleControl> row = new List<VisibleControl>(Columns.Count);

            for (int i = 0; i < Columns.Count; i ++)
            {
                row.Add(rowControls[i]);

                if (i > rowControls.Length)
                {
                    row.Add(null);
                }
            }

            Rows.Add(row);
        }

        /// <summary>
        /// scrollIndex returns to 0 so the window starts at the top of whatever rows come next.
        /// Columns are kept.
        /// </summary>
        public void ClearRows()
        {
            Rows.Clear();
            scrollIndex = 0;
        }

        /// <summary>
        /// Runs the base hover first, then updates both scroll buttons, then every clickable
        /// control in every row. Hidden controls, such as rows Update placed outside the window,
        /// are always set to not hovered, which also clears any press on them.
        /// </summary>
        protected internal override void IsMouseHover(Point position)
        {
            base.IsMouseHover(position);

            if (ShowScrollButtons)
            {
                if (ButtonScrollUp.Bounds.Contains(position))
                {
                    ButtonScrollUp.IsMouseHover(position);
                }
                else
                {
                    ButtonScrollUp.IsMouseNotHover();
                }

                if (ButtonScrollDown.Bounds.Contains(position))
                {
                    ButtonScrollDown.IsMouseHover(position);
                }
                else
                {
                    ButtonScrollDown.IsMouseNotHover();
                }
            }

            foreach (var row in Rows)
            {
                var buttons = row.FindAll(c => c is ClickableControl);

                foreach (ClickableControl button in buttons)
                {
                    if (button.Visible)
                    {
                        if (button.Bounds.Contains(position))
                        {
                            button.IsMouseHover(position);
                        }
                        else
                        {
                            button.IsMouseNotHover();
                        }
                    }
                    else
                    {
                        button.IsMouseNotHover();
                    }
                }
            }
        }

        /// <summary>
        /// The list's own OnClick fires on every press. The press then goes to at most one child: a
        /// scroll button first, otherwise the first visible clickable control, in row order, whose
        /// Bounds contains the point.
        /// </summary>
        protected internal override void IsClicked(Point position)
        {
            base.IsClicked(position);

            if (ShowScrollButtons)
            {
                if (ButtonScrollUp.Bounds.Contains(position))
                {
                    ButtonScrollUp.IsClicked(position);
                    return;
                }

                if (ButtonScrollDown.Bounds.Contains(position))
                {
                    ButtonScrollDown.IsClicked(position);
                    return;
                }
            }

            foreach (var row in Rows)
            {
                var buttons = row.FindAll(c => c is ClickableControl);

                foreach (ClickableControl button in buttons)
                {
                    if (button.Visible)
                    {
                        if (button.Bounds.Contains(position))
                        {
                            button.IsClicked(position);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Routes the release to at most one child, as IsClicked does. The scroll buttons are the
        /// ones whose OnClicked the constructor hooked to the scroll handlers.
        /// </summary>
        protected internal override void WasClicked(Point position)
        {
            base.WasClicked(position);

            if (ShowScrollButtons)
            {
                if (ButtonScrollUp.Bounds.Contains(position))
                {
                    ButtonScrollUp.WasClicked(position);
                    return;
                }

                if (ButtonScrollDown.Bounds.Contains(position))
                {
                    ButtonScrollDown.WasClicked(position);
                    return;
                }
            }

            foreach (var row in Rows)
            {
                var buttons = row.FindAll(c => c is ClickableControl);

                foreach (ClickableControl button in buttons)
                {
                    if (button.Visible)
                    {
                        if (button.Bounds.Contains(position))
                        {
                            button.WasClicked(position);
                            return;
                        }
                    }
                }
            }
        }
    }
}
