/*
 * Describes a deep-cloneable sprite with bounds, position, rotation and drawing; its transform and
 * pixel color array are skipped by content serialization.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.Asset
{
	public interface ISprite : IDeepCloneable
	{
		Rectangle Bounds { get; }
		[ContentSerializerIgnore]
		Matrix Transform { get; }
		[ContentSerializerIgnore]
		Color[,] ImageArray { get; }

		Vector2 Position { get; set; }
		float Rotation { get; set; }

		void Draw(DrawContext context);
	}
}
