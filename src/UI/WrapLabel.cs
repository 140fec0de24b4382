using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ralvero.Common.UI
{
	/// <summary>
	/// Wraps text at whitespace to a fixed pixel width, measuring each character with Font at scale
	/// 1.
	/// </summary>
	public class WrapLabel : Label
	{
		private string text;
		public override string Text
		{
			get { return text; }
			set
			{
				StringBuilder sbText = new StringBuilder(value);
				text = WrapText(sbText, 1f); 
			}
		}

		private int width;

		public void SetText(StringBuilder text)
		{
			this.text = WrapText(text, 1f);
		}

		public WrapLabel(int width)
		{
			this.width = width;
		}

		private string WrapText(StringBuilder original, float scale)
		{
			StringBuilder wrapped = new StringBuilder();

			// -1 while the current line has no whitespace to break at.
			int lastWhitespaceIndex = -1;

			float lineSize = 0f;
			float wordSize = 0f;
			float charSize = 0f;

			for (int i = 0; i < original.Length; i++)
			{
				char c = original[i];

				charSize = Font.MeasureCharacter(c).X * scale;
				lineSize += charSize;
				wordSize += charSize;

				// A line break already in the text resets both the line and word widths.
				if (c == '\n' || c == '\r')
				{
					wordSize = 0f;
					lineSize = 0f;
					lastWhitespaceIndex = -1;
				}
				else if (lineSize > width) //if out of the allowed width...
				{
					// Whitespace that overflows the line is replaced by a line break.
					if (Char.IsWhiteSpace(c)) //...but its because of a blank space we insert a new line and get over
					{
						wrapped.Append(Environment.NewLine);
						lineSize = 0f;
						wordSize = 0f;
						lastWhitespaceIndex = -1;
						continue;	 //If not, we'll put this new line before the word thats currently being typed
					}
					else if (lastWhitespaceIndex >= 0) //...but its because of a big word we insert a new line and remove the word from the end
					{
						// The last whitespace becomes a line break, so in "ab cd", overflowing at
						// 'd' gives "ab" and "cd". The current word's width moves to the new line.
						// A word that starts its line has nowhere to move and stays whole.
						wrapped.Insert(lastWhitespaceIndex, Environment.NewLine);
						wrapped.Remove(lastWhitespaceIndex + Environment.NewLine.Length, 1);

						lineSize = wordSize;
						wordSize = 0f;
						lastWhitespaceIndex = -1;
					}
				}
				else if (Char.IsWhiteSpace(c))
				{
					lastWhitespaceIndex = wrapped.Length;
					wordSize = 0f;
				}

				wrapped.Append(c);
			}

			return wrapped.ToString();
		}
	}
}
