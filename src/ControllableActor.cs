/*
 * An actor driven by input. Each key binding handles input before the movement update runs, so
 * input changes apply to this same frame's motion.
 */
using System.Collections.Generic;
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common
{
    public class ControllableActor<T> : MovingActor<T>, IDeepCloneable, ICollisionActor, Camera.IParallaxable, IContextDrawable, IContextUpdatable, IKeyBindable
        where T : ISprite
    {
        #region Members
        public List<KeyBinding> KeyBindings { get; set; }
        #endregion Members

        #region Constructors
        public ControllableActor()
            : base()
        {
            this.KeyBindings = new List<KeyBinding>();
        }
        #endregion Constructors

        #region Methods
        public override void Update(UpdateContext context)
        {
            // Bindings run in list order, before base.Update moves the actor.
            KeyBindings.ForEach(action => action.HandleInput(context));
            base.Update(context);
        }
        #endregion Methods
    }
}
