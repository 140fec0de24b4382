namespace Ralvero.Common.AI
{
    /// <summary>
    /// An object that will try to execute child items with the
    /// highest priority and return.
    /// 
    /// Nodes should be added in a prioritized order such as certain
    /// behavior should be preferred in combat while another behavior
    /// is preferred while exploring etc.
    /// </summary>
    public sealed class PrioritySelector : Selector
    {
        public override void Execute(UpdateContext context)
        {
            foreach (var item in this.ChildNodes)
            {
                item.Execute(context);

                // Stops at the first child that is running or succeeded; later children do not run
                // that tick.
                if (item.Status == NodeState.Running || item.Status == NodeState.Success)
                {
                    this.Status = item.Status;
                    return;
                }
            }

            // Only reached when every child failed or did not run, including the case with no
            // children.
            this.Status = NodeState.Failed;
        }
    }
}
