/*
 * Base for an on-screen interface that keeps a list of controls, draws them and routes touch taps
 * and mouse input to the clickable ones. Update hands the update context's input to HandleInput.
 * HandleInput first sends each tap to every clickable control whose bounds contain the tap point,
 * then checks the mouse against each clickable control for hover, hold and a finished click. The
 * constructor calls the virtual Initialize, which creates the control list, so an override must
 * call the base version or VisibleControls stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvero.Common.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Ralvero.Common.UI {
    /// <summary>
    /// Abstract class for creating a graphical user interacted.
    /// GUI holds a list of VisibleControls, which will be drawn and updated if it's Enabled/Visible.
    /// </summary>
    public abstract class GraphicalUI : CommonObject, IContextDrawable, IContextUpdatable {
        public bool Visible {
            get;
            set;
        }

        public bool Enabled {
            get;
            set;
        }

        /// <summary>
        /// Get or set the visibleControls of this GUI.
        /// </summary>
        public List<VisibleControl> VisibleControls {
            get;
            set;
        }

        /// <summary>
        /// Constructs a new GUI.
        /// </summary>
        public GraphicalUI(SessionContext context) {
            // Initialize is virtual and runs during base construction, so a derived override runs
            // before the derived constructor's body.
            Initialize(context);
        }

        protected virtual void Initialize(SessionContext context) {
            this.VisibleControls = new List<VisibleControl>();
        }

        /// <summary>
        /// Resets the GUI.
        /// </summary>
        public virtual void Reset() {
        }

        public virtual void Draw(DrawContext context) {
            this.VisibleControls.ForEach(control => control.Draw(context));
        }

        public virtual void HandleInput(InputState input) {
            // Tap
            // Should only be used if you're on a physical device
            foreach (GestureSample gesture in input.Gestures) {
                if (gesture.GestureType == GestureType.Tap) {
                    // Gesture coordinates are floats and are cast toward zero, so a tap at 12.8
                    // lands on pixel 12.
                    Point p = new Point((int)gesture.Position.X, (int)gesture.Position.Y);
                    for (int i = 0; i < VisibleControls.Count; i++) {
                        ClickableControl control = VisibleControls[i] as ClickableControl;

                        if (control != null) {
                            if (control.Bounds.Contains(p)) {
                                control.WasClicked(p);
                            }
                        }
                    }
                }
            }
            
            // Mouse
            Point curMouse = new Point(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            Point lastMouse = new Point(input.LastMouseState.X, input.LastMouseState.Y);

            foreach (ClickableControl control in this.VisibleControls.FindAll(c => c is ClickableControl)) {
                if (control.Bounds.Contains(curMouse)) {
                    control.IsMouseHover(curMouse);
                    // IsClicked is called on every frame the left button is held while the cursor
                    // is over the control.
                    if (input.CurrentMouseState.LeftButton == ButtonState.Pressed) control.IsClicked(curMouse);
                    // A click finishes when the button was down last frame and is up now, with the
                    // cursor inside the bounds on both frames; WasClicked gets last frame's point,
                    // so a press at (10,10) released at (12,10) reports (10,10).
                    if (control.Bounds.Contains(lastMouse) && input.LastMouseState.LeftButton == ButtonState.Pressed &&
                        input.CurrentMouseState.LeftButton == ButtonState.Released) {
                        control.WasClicked(lastMouse);
                    }
                } else {
                    // Each control the cursor is not over gets IsMouseNotHover on every call.
                    control.IsMouseNotHover();
                }
            }
        }

        public virtual void Update(UpdateContext context) {
            this.HandleInput(context.Input);
        }
    }
}
