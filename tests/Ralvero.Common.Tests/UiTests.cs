/*
 * Tests for GraphicalUI and its Button, Label, WrapLabel, ListControl and Cursor controls. Each
 * test gets a fresh TestUI over the shared session, and the constructor writes 10x10 White, Red
 * and Blue textures with sprites over them. Input goes straight to the UI as InputState values
 * built from a last and a current mouse state. A press is a Released-to-Pressed frame, and a click
 * is that frame followed by Pressed-to-Released at the same point. The Button helper records
 * OnClick as "press" and OnClicked as "click" in clicks, which the tests compare in order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Ralvero.Common.Asset;
using Ralvero.Common.Screen;
using Ralvero.Common.UI;
using Xunit;

namespace Ralvero.Common.Tests
{
	[Collection("Game")]
	public class UiTests
	{
		readonly GameFixture game;
		readonly TestUI ui;
		readonly List<string> clicks = new List<string>();

		class TestUI : GraphicalUI
		{
			public TestUI(SessionContext context) : base(context)
			{
			}
		}

		public UiTests(GameFixture game)
		{
			this.game = game;
			ui = new TestUI(game.Session);
			foreach (var color in new[] { "White", "Red", "Blue" })
			{
				// Each colour name is looked up as a static Color property, so the names must
				// match Color's properties exactly.
				Xnb.Texture("Textures/ui" + color, 10, 10, (Color)typeof(Color).GetProperty(color).GetValue(null));
				Xnb.Sprite("Sprites/ui" + color, "Textures/ui" + color);
			}
		}

		/// <summary>
		/// Each call returns a Clone of the loaded sprite; ListControl's Corner sets TextureOrigin
		/// on its own clone.
		/// </summary>
		Sprite Sprite(string color = "White") => (Sprite)game.Session.Content.Load<Sprite>("Sprites/ui" + color).Clone();

		static MouseState Mouse(Point at, ButtonState left) => new MouseState(at.X, at.Y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

		void Frame(Point last, ButtonState lastLeft, Point current, ButtonState currentLeft)
		{
			var input = new InputState { LastMouseState = Mouse(last, lastLeft), CurrentMouseState = Mouse(current, currentLeft) };
			ui.HandleInput(input);
		}

		void Click(Point at)
		{
			Frame(at, ButtonState.Released, at, ButtonState.Pressed);
			Frame(at, ButtonState.Pressed, at, ButtonState.Released);
		}

		Button Button(string name, Vector2 position)
		{
			var button = new Button(Sprite());
			button.Position = position;
			button.OnClick += (s, e) => clicks.Add("press " + name);
			button.OnClicked += (s, e) => clicks.Add("click " + name);
			return button;
		}

		[Fact]
		public void GraphicalUIDrawsItsControlsAndRoutesClicksAndTaps()
		{
			var button = Button("ok", new Vector2(10, 10));
			var label = new Label { Font = game.Font(), Text = "a", Position = new Vector2(40, 40), ForeColor = Color.Red, Visible = true };
			ui.VisibleControls.AddRange(new VisibleControl[] { button, label });

			// The 10x10 white button at (10, 10) covers pixel (11, 11). Each label glyph is a
			// solid 8x16 block, here tinted Red at (40, 40).
			var pixels = game.Render(ui.Draw);
			Assert.Equal(Color.White, pixels[11 * 64 + 11]);
			Assert.Equal(Color.Red, pixels[41 * 64 + 41]);

			// A full click at (12, 12) fires OnClick on the press and OnClicked on the release.
			Click(new Point(12, 12));
			Assert.Equal(new[] { "press ok", "click ok" }, clicks);

			clicks.Clear();
			// Pressing on the button and releasing at (30, 30), off it, fires only OnClick. Coming
			// back with the button up, and clicking off the button, fire nothing more.
			Frame(new Point(12, 12), ButtonState.Released, new Point(12, 12), ButtonState.Pressed);
			Frame(new Point(12, 12), ButtonState.Pressed, new Point(30, 30), ButtonState.Released);
			Frame(new Point(30, 30), ButtonState.Released, new Point(12, 12), ButtonState.Released);
			Click(new Point(30, 30));
			Assert.Equal(new[] { "press ok" }, clicks);

			clicks.Clear();
			// A Tap gesture inside the button fires OnClicked alone, with no press before it.
			var tap = new InputState();
			tap.Gestures.Add(new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(15, 15), Vector2.Zero, Vector2.Zero, Vector2.Zero));
			ui.HandleInput(tap);
			Assert.Equal(new[] { "click ok" }, clicks);
		}

		[Fact]
		public void ButtonShowsItsPressedAndHoverSpritesCentresItsTextAndPlaysItsSound()
		{
			Xnb.Sound("Sounds/click", "click");
			var button = new Button(Sprite(), "A", game.Font(), Sprite(), Sprite("Red"), Sprite("Blue"));
			button.ClickedSound = game.Session.Content.Load<Sound>("Sounds/click");
			button.Position = new Vector2(20, 20);
			ui.VisibleControls.Add(button);

			// The 8x16 "A" is centred on the button at (20, 20), whose centre is (25, 25), so it
			// spans x 21 to 28 and y 17 to 32. Pixel (22, 18) is text above the button's top edge,
			// and (30, 18) is past it.
			var pixels = game.Render(button.Draw);
			Assert.Equal(Color.White, pixels[21 * 64 + 20]);
			Assert.Equal(Color.White, pixels[18 * 64 + 22]);
			Assert.Equal(Color.Black, pixels[18 * 64 + 30]);

			// With the mouse resting over it the button shows Blue, and while pressed it shows
			// Red; the click sound waits for the release.
			Frame(new Point(25, 25), ButtonState.Released, new Point(25, 25), ButtonState.Released);
			Assert.Equal(Color.Blue, game.Render(button.Draw)[21 * 64 + 20]);
			Frame(new Point(25, 25), ButtonState.Released, new Point(25, 25), ButtonState.Pressed);
			Assert.Equal(Color.Red, game.Render(button.Draw)[21 * 64 + 20]);
			Assert.False(button.ClickedSound.IsPlaying);

			Frame(new Point(25, 25), ButtonState.Pressed, new Point(25, 25), ButtonState.Released);
			Assert.True(button.ClickedSound.IsPlaying);
			// Moving the mouse away brings back the normal White sprite.
			Frame(new Point(25, 25), ButtonState.Released, new Point(50, 50), ButtonState.Released);
			Assert.Equal(Color.White, game.Render(button.Draw)[21 * 64 + 20]);
		}

		[Fact]
		public void WrapLabelBreaksAtWhitespaceToItsWidth()
		{
			// Each character is 8 pixels wide, so a width of 40 holds 5. "abc defgh" is 9
			// characters and breaks after abc, while "ab cd" is exactly 5 and fits.
			var label = new WrapLabel(40) { Font = game.Font(), ForeColor = Color.White, Visible = true };
			label.Text = "abc defgh ij";
			Assert.Equal("abc\ndefgh\nij", label.Text);
			label.Text = "ab cd";
			Assert.Equal("ab cd", label.Text);
			label.Text = "abcdefg hi";
			// A word longer than the width keeps a line to itself, unbroken.
			Assert.Equal("abcdefg\nhi", label.Text);
			label.Text = "ab cdefghi j";
			Assert.Equal("ab\ncdefghi\nj", label.Text);

			// SetText keeps existing newlines. The second line starts 16 pixels down, so (12, 20)
			// falls in its "c", while (12, 4) is past the one-letter first line.
			label.SetText(new System.Text.StringBuilder("a\nbcd"));
			Assert.Equal("a\nbcd", label.Text);
			var pixels = game.Render(label.Draw);
			Assert.Equal(Color.White, pixels[20 * 64 + 12]);
			Assert.Equal(Color.Black, pixels[4 * 64 + 12]);
		}

		[Fact]
		public void ListControlAlignsItsColumnsUnderItsHeader()
		{
			// Columns are 40 wide and rows 20 tall. The "ab" labels are 16x16, and the corner
			// sprite is 10x10 with its origin at (5, 5). Centred in the second column, a label
			// starts at 140 + 12 = 152 and 50 + 2 = 52. In the third column the sprite's right and
			// bottom edges meet 220 and 70, which puts its origin at (215, 65).
			var list = new ListControl(new Vector2(100, 50), 20) { HasHeader = true };
			list.AddColumn(40, HoritontalAlignment.Top, VerticalAlignment.Left);
			list.AddColumn(40, HoritontalAlignment.Center, VerticalAlignment.Center);
			list.AddColumn(40, HoritontalAlignment.Bottom, VerticalAlignment.Right);
			var font = game.Font();
			Label Cell() => new Label { Font = font, Text = "ab" };
			Button Corner()
			{
				var sprite = Sprite();
				sprite.TextureOrigin = new Vector2(5, 5);
				return new Button(sprite);
			}
			var header = new VisibleControl[] { Cell(), Cell(), Corner() };
			var row = new VisibleControl[] { Cell(), Cell(), Corner() };
			list.AddRow(header);
			list.AddRow(row);

			list.Update(game.Update);
			list.Update(game.Update);

			Assert.Equal(new[] { new Vector2(100, 50), new Vector2(152, 52), new Vector2(215, 65) }, Array.ConvertAll(header, c => c.Position));
			// The second row repeats the layout 20 pixels lower.
			Assert.Equal(new[] { new Vector2(100, 70), new Vector2(152, 72), new Vector2(215, 85) }, Array.ConvertAll(row, c => c.Position));
		}

		[Fact]
		public void ListControlScrollsWithItsButtonsAndClicksTheRowShown()
		{
			var list = new ListControl(Vector2.Zero, 20, 1, game.Session.Content, new[] { "Sprites/uiBlue" }, new[] { "Sprites/uiRed" }, 40, 60, true) { HasHeader = true, Visible = true };
			list.AddRow(new Label { Font = game.Font(), Text = "rows" });
			for (int i = 1; i <= 4; i++) list.AddRow(Button("row " + i, Vector2.Zero));
			ui.VisibleControls.Add(list);
			list.Update(game.Update);

			// Below the header, row slots at y 20 and 40 show the first two buttons. The Blue
			// scroll-up sprite draws at (40, 0) and the Red scroll-down sprite at (40, 60).
			var pixels = game.Render(list.Draw);
			Assert.Equal(Color.White, pixels[21 * 64 + 1]);
			Assert.Equal(Color.White, pixels[41 * 64 + 1]);
			Assert.Equal(Color.Blue, pixels[1 * 64 + 41]);
			Assert.Equal(Color.Red, pixels[61 * 64 + 41]);
			Click(new Point(5, 25));
			// (5, 65) lies below the shown rows and hits nothing.
			Click(new Point(5, 65));
			Assert.Equal(new[] { "press row 1", "click row 1" }, clicks);

			// Three clicks on scroll-down move only two rows, since four rows with two shown leave
			// two to scroll; after Update the first slot holds row 3.
			for (int i = 0; i < 3; i++) Click(new Point(45, 65));
			list.Update(game.Update);
			Click(new Point(5, 25));
			Assert.Equal("click row 3", clicks[^1]);

			// One click on scroll-up brings rows 2 and 3 into the two slots; the filter skips the
			// earlier clicks on rows 1 and 3.
			Click(new Point(45, 5));
			list.Update(game.Update);
			Click(new Point(5, 25));
			Click(new Point(5, 45));
			Assert.Equal(new[] { "click row 2", "click row 3" }, clicks.FindAll(c => c.StartsWith("click")).GetRange(2, 2));

			// After ClearRows, the single new row shows in the first slot again.
			list.ClearRows();
			list.AddRow(new Label { Font = game.Font(), Text = "rows" });
			list.AddRow(Button("row 5", Vector2.Zero));
			list.Update(game.Update);
			Assert.Equal(Color.White, game.Render(list.Draw)[21 * 64 + 1]);
		}

		[Fact]
		public void CursorDrawsTheSelectedPointerAtTheMouse()
		{
			var cursor = new Cursor
			{
				Pointers = new Dictionary<CursorType, Asset<Sprite>>
				{
					[CursorType.Normal] = new Asset<Sprite> { AssetContainer = Sprite() },
					[CursorType.Busy] = new Asset<Sprite> { AssetContainer = Sprite("Red") },
					[CursorType.Help] = null,
				},
			};
			// Sets the fixture's shared InputState; the pointer is drawn at this mouse position,
			// as pixel (31, 31) shows.
			game.Update.Input.CurrentMouseState = Mouse(new Point(30, 30), ButtonState.Released);

			cursor.Update(game.Update);
			Assert.Equal(Color.White, game.Render(cursor.Draw)[31 * 64 + 31]);

			cursor.SelectedPointer = CursorType.Busy;
			cursor.Update(game.Update);
			Assert.Equal(Color.Red, game.Render(cursor.Draw)[31 * 64 + 31]);
			// Help maps to a null sprite; selecting it and drawing without an Update still shows
			// the Busy sprite.
			cursor.SelectedPointer = CursorType.Help;
			Assert.Equal(Color.Red, game.Render(cursor.Draw)[31 * 64 + 31]);
		}
	}
}
