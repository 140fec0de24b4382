/*
 * Contract for objects that report visibility and draw through a DrawContext.
 */
namespace Ralvero.Common
{
	public interface IContextDrawable
	{
		bool Visible { get; }
		void Draw(DrawContext context);
	}
}
