namespace Ralvero.Common.AI
{
    /// <summary>
    /// An object that will execute child items and continue on
    /// until either one of the nodes return a failing status or all
    /// returns with a success status
    /// </summary>
    public sealed class SequenceSelector : Selector
    {
        public override void Execute(UpdateContext context)
        {
            foreach (var item in this.ChildNodes)
            {
                // While this sequence is running, only the child that is still running executes;
                // finished children are skipped rather than run again.
                if (this.Status == NodeState.Running && item.Status != NodeState.Running)
                {
                    continue;
                }

                item.Execute(context);

                if (item.Status == NodeState.Failed || item.Status == NodeState.Running)
                {
                    this.Status = item.Status;
                    return;
                }
            }

            // An empty sequence succeeds.
            this.Status = NodeState.Success;
        }
    }
}
