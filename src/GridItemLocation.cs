/*
 * Eight neighbouring directions on a grid, ordered clockwise from RightUp.
 */
namespace Ralvero.Common
{
	public enum GridItemLocation
	{
		RightUp,
		Right,
		RightDown,
		Down,
		LeftDown,
		Left,
		LeftUp,
		Up,
	}
}
