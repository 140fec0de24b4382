namespace Ralvero.Common.AI
{
    /// <summary>
    /// An object that represents a node in a behavior tree
    /// </summary>
    public abstract class LeafNode : INode
    {
        public NodeState Status { get; protected set; }

        /// <summary>
        /// Implementations must set Status, because the selectors read it right after Execute.
        /// </summary>
        public abstract void Execute(UpdateContext context);

        /// <summary>
        /// Resets the node to its default status so it can be ran again
        /// </summary>
        public void Reset()
        {
            this.Status = NodeState.Ready;
        }
    }
}
