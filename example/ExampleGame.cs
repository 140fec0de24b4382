using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Ralvero.Common;
using Ralvero.Common.Screen;
using Ralvero.Common.UI;

namespace Example
{
	/// <summary>
	/// The shortest game on the library: a session, a screen manager and one screen.
	/// </summary>
	public class ExampleGame : Game
	{
		public ExampleGame()
		{
			new GraphicsDeviceManager(this);
			var session = new SessionContext(this);
			var screens = new ScreenManager(this, session);
			Components.Add(session);
			Components.Add(screens);
			screens.AddScreen(new TitleScreen(this));
		}
	}

	/// <summary>
	/// Shows a line of text and exits the game when Escape is pressed.
	/// </summary>
	public class TitleScreen : GameScreen
	{
		private readonly Game game;
		private Label label;
		private KeyBinding exit;

		public TitleScreen(Game game)
		{
			this.game = game;
		}

		public override void LoadContent(SessionContext context)
		{
			label = new Label
			{
				Font = context.Content.Load<SpriteFont>("Assets/Fonts/Default"),
				Text = "Ralvero.Common example - press Escape to exit",
				Position = new Vector2(40, 40),
				ForeColor = Color.White,
				Visible = true,
			};
			exit = new KeyBinding(Keys.Escape, game.Exit, null, null);
		}

		public override void Update(UpdateContext context)
		{
			base.Update(context);
			exit.HandleInput(context);
		}

		public override void Draw(DrawContext context)
		{
			context.GraphicsDevice.Clear(Color.CornflowerBlue);
			context.SpriteBatch.Begin();
			label.Draw(context);
			context.SpriteBatch.End();
		}
	}
}
