/*
 * Wraps a single root selector so it can be driven as an updatable object; every Update call runs
 * that root selector once with the given context.
 */
namespace Ralvero.Common.AI
{
    public class BehaviorTree : IContextUpdatable
    {
        public bool Enabled { get; private set; }
        private Selector root;

        private BehaviorTree()
        {
            this.Enabled = true;
        }

        public BehaviorTree(Selector rootSelector)
            : this()
        {
            this.root = rootSelector;
        }

        public void Update(UpdateContext context)
        {
            // The root's resulting Status is not read here.
            this.root.Execute(context);
        }
    }
}
