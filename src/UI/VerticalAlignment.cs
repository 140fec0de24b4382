/*
 * Alignment options named Center, Left and Right.
 */
namespace Ralvero.Common.UI
{
	public enum VerticalAlignment
	{
		Center,
		Left,
		Right,
	}
}
