using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ralvero.Common.Screen;
using Xunit;

namespace Ralvero.Common.Tests
{
	public class TestGame : Game
	{
		public TestGame()
		{
			new GraphicsDeviceManager(this);
			IsFixedTimeStep = false;
		}
	}

	/// <summary>
	/// One Game for the whole run, set up as a game sets up the library: a SessionContext and a
	/// ScreenManager in its components. Every test runs on the thread that made it.
	/// </summary>
	public sealed class GameFixture
	{
		public TestGame Game { get; }
		public SessionContext Session { get; }
		public ScreenManager Screens { get; }

		public GameFixture()
		{
			Xnb.Texture("Assets/Backgrounds/blank", 1, 1, Color.White);
			Game = new TestGame();
			Session = new SessionContext(Game);
			Screens = new ScreenManager(Game, Session);
			Game.Components.Add(Session);
			Game.Components.Add(Screens);
			Game.RunOneFrame();
		}

		public UpdateContext Update => Session.UpdateContext;
		public DrawContext Draw => Session.DrawContext;

		/// <summary>
		/// Sets the session's frame time, as the frame loop does.
		/// </summary>
		public void Tick(int milliseconds)
		{
			Session.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds)));
		}

		/// <summary>
		/// Draws through the session's SpriteBatch into a render target and returns its pixels.
		/// </summary>
		public Color[] Render(Action<DrawContext> draw, bool batch = true, Color? background = null, int width = 64, int height = 64)
		{
			using var target = new RenderTarget2D(Game.GraphicsDevice, width, height);
			Game.GraphicsDevice.SetRenderTarget(target);
			Game.GraphicsDevice.Clear(background ?? Color.Black);
			Draw.TransitionAlpha = 1f;
			if (batch) Session.SpriteBatch.Begin();
			draw(Draw);
			if (batch) Session.SpriteBatch.End();
			Game.GraphicsDevice.SetRenderTarget(null);
			var pixels = new Color[width * height];
			target.GetData(pixels);
			return pixels;
		}

		/// <summary>
		/// A ScreenManager of its own in the shared Game, initialized as the game would.
		/// </summary>
		public ScreenManager NewScreenManager()
		{
			var manager = new ScreenManager(Game, Session);
			manager.Initialize();
			return manager;
		}

		/// <summary>
		/// A monospaced font: every character from space to tilde is 8 by 16 pixels.
		/// </summary>
		public SpriteFont Font()
		{
			var chars = Enumerable.Range(32, 95).Select(i => (char)i).ToList();
			var texture = new Texture2D(Game.GraphicsDevice, 8 * chars.Count, 16);
			texture.SetData(Enumerable.Repeat(Color.White, 8 * chars.Count * 16).ToArray());
			return new SpriteFont(texture, chars.Select((c, i) => new Rectangle(i * 8, 0, 8, 16)).ToList(),
				chars.Select(c => new Rectangle(0, 0, 8, 16)).ToList(), chars, 16, 0,
				chars.Select(c => new Vector3(0, 8, 0)).ToList(), ' ');
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
