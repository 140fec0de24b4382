using System.Collections.Generic;
using System.Linq;

namespace Ralvero.Common.AI
{
    /// <summary>
    /// An object that will execute its child nodes
    /// </summary>
    public abstract class Selector : INode
    {
        public NodeState Status { get; protected set; }
        public List<INode> ChildNodes { get; protected set; }

        public Selector()
        {
            this.ChildNodes = new List<INode>();
        }

        public abstract void Execute(UpdateContext context);

        /// <summary>
        /// Resets the node and its children so they can be ran again
        /// </summary>
        public void Reset()
        {
            this.Status = NodeState.Ready;

            // Children that failed are not reset and keep their Failed status through a reset of
            // this node.
            this.ChildNodes.Where(node => node.Status != NodeState.Failed)
                            .ToList()
                            .ForEach(node => node.Reset());
        }
    }
}
