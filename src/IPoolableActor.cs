/*
 * Collision actor that also exposes a read-only name and a Reset method.
 */
namespace Ralvero.Common
{
	public interface IPoolableActor : ICollisionActor
	{
		string Name { get; }

		void Reset();
	}
}
