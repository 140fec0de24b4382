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
                // The running child is resumed in place of a random one. First throws when no child
                // is running.
                var running = this.ChildNodes.First(node => node.Status == NodeState.Running);
                running.Execute(context);
                this.Status = running.Status;
                return;
            }

            // Throws when there are no children, because the index 0 is then out of range.
            var child = SessionContext.RandomObject.Next(0, this.ChildNodes.Count);

            this.ChildNodes[child].Execute(context);
            this.Status = this.ChildNodes[child].Status;
        }
    }
}
