/*
 * Measures one character with a SpriteFont by reusing a shared one-character StringBuilder instead
 * of creating a string per call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace Ralvero.Common.UI
{
	internal static class WordWrapper
	{
		private static StringBuilder builder = new StringBuilder(" ");

		internal static Vector2 MeasureCharacter(this SpriteFont font, char character)
		{
			builder[0] = character;
			return font.MeasureString(builder);
		}
	}
}
