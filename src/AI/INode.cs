/*
 * Nodes run through Execute(UpdateContext), expose a NodeState and can be reset; Temperment spans
 * Afraid to Destructive.
 */
namespace Ralvero.Common.AI
{
	public interface INode
	{
		NodeState Status { get; }

		void Reset();
		void Execute(UpdateContext context);
	}

	public enum Temperment
	{
		Afraid,
		Apprehensive,
		Neutral,
		Aggressive,
		Destructive,
	}

	public enum NodeState
	{
		Ready,
		Running,
		Failed,
		Success
	}
}
