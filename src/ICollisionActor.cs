using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;

namespace Ralvero.Common
{
	/// <summary>
	/// An actor that is drawn and updated through contexts, and that can be tested against other
	/// actors and told when it hits them.
	/// </summary>
	public interface ICollisionActor : IContextDrawable, IContextUpdatable
	{
		ISprite Sprite { get; }

		Rectangle BoundingBox { get; }

		/// <summary>
		/// Is allowed to be called multiple times per frame.
		/// This is meant to inform the actor of any detected collision with another actor.
		/// </summary>
		/// <param name="collisionPosition">Position to where the collision occurred.</param>
		/// <param name="target">With whom the collision occurred.</param>
		void CollisionOccured(Vector2 collisionPosition, ICollisionActor target);

		/// <summary>
		/// Is allowed to be called multiple times per frame.
		/// This is meant to handle collision calculations between two different actors.
		/// </summary>
		/// <param name="target">The actor that possibly is colliding with this one.</param>
		/// <param name="position">Outputs the position of where the collision happened.</param>
		/// <returns>Returns true if an intersection happened.</returns>
		bool CollidesWith(ICollisionActor target, CollisionAccuracy accuracy, out Vector2 position);
	}

	/// <summary>
	/// Passed to CollidesWith to choose how closely two actors are tested.
	/// </summary>
	public enum CollisionAccuracy
	{
		BoundingBox,
		BoundingSphere,
		Accurate,
	}
}
