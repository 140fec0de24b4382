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
                // While this sequence is running, the children before the one still running are
                // skipped rather than run again; from that child on, every child runs.
                if (this.Status == NodeState.Running && item.Status != NodeState.Running)
                {
                    continue;
                }

                this.Status = NodeState.Ready;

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
