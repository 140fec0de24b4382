/*
 * Item placed in a grid at a Point location, with a nullable parent Grid.
 */
using Microsoft.Xna.Framework;

namespace Ralvero.Common
{
	public interface IGridItem
	{
		string Name { get; set; }
		Grid? Parent { get; set; }
		Point Location { get; set; }
	}
}
