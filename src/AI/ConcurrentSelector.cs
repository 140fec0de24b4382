namespace Ralvero.Common.AI
{
    /// <summary>
    /// An object that will try to execute all its child items concurrently.
    /// Behaves pretty much as a sequence selector
    /// </summary>
    public sealed class ConcurrentSelector : Selector
    {
        public override void Execute(UpdateContext context)
        {
            // Every child runs each tick whatever its result, and the selector always reports
            // Success.
            foreach (var item in this.ChildNodes)
            {
                item.Execute(context);
            }

            this.Status = NodeState.Success;
        }
    }
}
