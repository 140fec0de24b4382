using System;
using System.Linq;

namespace Ralvero.Common.AI
{
    public sealed class RandomSelector : Selector
    {
        public override void Execute(UpdateContext context)
        {
            if (this.Status == NodeState.Running)
            {
                // The running child is resumed, then a random child also runs in the same tick.
                // First throws when no child is running.
                this.ChildNodes.First(node => node.Status == NodeState.Running).Execute(context);
            }

            // Throws when there are no children, because the index 0 is then out of range.
            var child = SessionContext.RandomObject.Next(0, this.ChildNodes.Count);

            this.ChildNodes[child].Execute(context);
            this.Status = this.ChildNodes[child].Status;
        }
    }
}
