/*
 * The four corner-to-corner orders in which a grid is laid out.
 */
namespace Ralvero.Common
{
	public enum GridLayout
	{
		TopLeftToBottomRight,
		TopRightToBottomLeft,
		BottomLeftToTopRight,
		BottomRightToTopLeft,
	}
}
