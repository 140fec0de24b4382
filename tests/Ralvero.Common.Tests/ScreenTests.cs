/*
 * Tests for ScreenManager, GameScreen transitions, state serialization, input reading and
 * KeyBinding. TestScreen writes each update and draw into a shared static Log and counts loads,
 * unloads and input calls. It also keeps the last transition alpha and InputState, so a test can
 * read back what the manager did to each screen. Most tests make their own manager through
 * NewScreenManager and step it with Update and Draw for a chosen elapsed time. The first test runs
 * the fixture's own manager through a full game frame instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ralvero.Common.Screen;
using Xunit;

namespace Ralvero.Common.Tests
{
	public class TestScreen : GameScreen
	{
		/// <summary>
		/// Static, so every TestScreen shares it; the ScreenTests constructor clears it, and xUnit
		/// builds a new ScreenTests for each test.
		/// </summary>
		public static List<string> Log = new List<string>();
		public string Data = "";
		public int Loads, Unloads, Inputs;
		public float Alpha;
		public InputState Input;

		public TestScreen(string data = "", bool popup = false, int transitionMilliseconds = 0, bool serializable = true)
		{
			Data = data;
			IsPopup = popup;
			// Both transitions take the same time; the tests show that 0 ends them on the first
			// update.
			TransitionOnTime = TransitionOffTime = TimeSpan.FromMilliseconds(transitionMilliseconds);
			IsSerializable = serializable;
		}

		public TestScreen(SessionContext context)
		{
		}

		public override void LoadContent(SessionContext context) => Loads++;
		public override void UnloadContent(SessionContext context) => Unloads++;

		public override void Update(UpdateContext context)
		{
			base.Update(context);
			Log.Add("update " + Data);
		}

		public override void HandleInput(InputState input)
		{
			Inputs++;
			Input = input;
		}

		public override void Draw(DrawContext context)
		{
			// Reads the alpha the manager put in the DrawContext; the transition test expects 0.5
			// halfway and 1 when done.
			Alpha = context.TransitionAlpha;
			Log.Add("draw " + Data);
		}

		/// <summary>
		/// Writes the string length-prefixed, which is how ReadString in Deserialize reads it back.
		/// </summary>
		public override void Serialize(Stream stream) => new BinaryWriter(stream).Write(Data);
		public override void Deserialize(Stream stream) => Data = new BinaryReader(stream).ReadString();
	}

	[Collection("Game")]
	public class ScreenTests
	{
		readonly GameFixture game;

		public ScreenTests(GameFixture game)
		{
			this.game = game;
			TestScreen.Log.Clear();
		}

		/// <summary>
		/// A GameTime with zero total time and the given elapsed time, for the manager's Update and
		/// Draw.
		/// </summary>
		static GameTime Elapsed(int milliseconds) => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));

		[Fact]
		public void FrameUpdatesScreensFromTheTopAndDrawsVisibleOnesFromTheBottom()
		{
			var bottom = new TestScreen("bottom");
			var middle = new TestScreen("middle");
			var popup = new TestScreen("popup", popup: true);
			game.Screens.AddScreen(bottom);
			game.Screens.AddScreen(middle);
			game.Screens.AddScreen(popup);

			// Updates run from the top screen down, and only the top screen gets input. Drawing
			// then goes bottom up over the screens that are not hidden. The popup leaves middle
			// Active, but middle is not a popup, so it covers bottom, which turns Hidden and is
			// not drawn.
			game.Game.RunOneFrame();
			// The fixture's manager is shared by every test, so its screens are removed again.
			foreach (var screen in game.Screens.GetScreens()) game.Screens.RemoveScreen(screen);

			Assert.Equal(new[] { "update popup", "update middle", "update bottom", "draw middle", "draw popup" }, TestScreen.Log);
			Assert.Equal(new[] { 0, 0, 1 }, new[] { bottom.Inputs, middle.Inputs, popup.Inputs });
			Assert.Equal(new[] { ScreenState.Hidden, ScreenState.Active, ScreenState.Active }, new[] { bottom.ScreenState, middle.ScreenState, popup.ScreenState });
		}

		[Fact]
		public void ScreensTransitionOnOffAndExitWithTheirAlpha()
		{
			var manager = game.NewScreenManager();
			var first = new TestScreen("first", transitionMilliseconds: 100);
			manager.AddScreen(first);

			// A 100 ms transition is half done after 50 ms, giving TransitionOn at alpha 0.5; the
			// next 50 ms ends it at Active and 1.
			manager.Update(Elapsed(50));
			manager.Draw(Elapsed(50));
			Assert.Equal((ScreenState.TransitionOn, 0.5f), (first.ScreenState, first.Alpha));
			// first is the top screen in both updates before second arrives and counts one input
			// each. From then on second is on top, so the count stays at 2.
			Assert.Equal(1, first.Inputs);
			manager.Update(Elapsed(50));
			manager.Draw(Elapsed(50));
			Assert.Equal((ScreenState.Active, 1f), (first.ScreenState, first.Alpha));

			var second = new TestScreen("second");
			manager.AddScreen(second);
			// second covers first, which transitions off over its 100 ms: TransitionOff after 50,
			// Hidden after 100, and then no longer drawn.
			manager.Update(Elapsed(50));
			Assert.Equal(ScreenState.TransitionOff, first.ScreenState);
			Assert.Equal(2, first.Inputs);
			manager.Update(Elapsed(50));
			Assert.Equal(ScreenState.Hidden, first.ScreenState);
			TestScreen.Log.Clear();
			manager.Draw(Elapsed(50));
			Assert.Equal(new[] { "draw second" }, TestScreen.Log);

			// With no transition time, second leaves on the next update and is unloaded once, and
			// first starts transitioning on again.
			second.ExitScreen();
			manager.Update(Elapsed(50));
			Assert.Equal(new[] { first }, manager.GetScreens());
			Assert.Equal(1, second.Unloads);
			Assert.Equal(ScreenState.TransitionOn, first.ScreenState);

			// first needs its 100 ms to exit: it is still TransitionOff after 50 and gone after
			// 110.
			first.ExitScreen();
			manager.Update(Elapsed(50));
			Assert.Equal(ScreenState.TransitionOff, first.ScreenState);
			manager.Update(Elapsed(60));
			Assert.Empty(manager.GetScreens());
		}

		[Fact]
		public void AddScreenLoadsOnceInitializedAndRemoveScreenUnloads()
		{
			var manager = new ScreenManager(game.Game, game.Session);
			var early = new TestScreen();
			// Before Initialize, AddScreen only queues the screen. Initialize then loads it, and
			// screens added later load as soon as they are added.
			manager.AddScreen(early);
			Assert.Equal(0, early.Loads);

			manager.Initialize();
			var late = new TestScreen();
			manager.AddScreen(late);
			Assert.Equal((1, 1), (early.Loads, late.Loads));
			Assert.Same(manager, late.ScreenManager);

			manager.RemoveScreen(early);
			Assert.Equal(1, early.Unloads);
			Assert.Equal(new[] { late }, manager.GetScreens());
		}

		[Fact]
		public void FadeBackBufferToBlackDarkensTheFrame()
		{
			var manager = game.NewScreenManager();
			// A half fade over a white frame leaves the red channel near 255 * 0.5 = 127.5; the
			// range allows for rounding.
			var pixels = game.Render(d => manager.FadeBackBufferToBlack(0.5f), batch: false, background: Color.White);
			Assert.All(pixels, p => Assert.InRange(p.R, 126, 129));
		}

		[Fact]
		public void SerializedScreensAreRestoredWithTheirOwnData()
		{
			var manager = game.NewScreenManager();
			manager.AddScreen(new TestScreen("first"));
			// The non-serializable screen is left out; the others come back in their order, each
			// with its Data and loaded once.
			manager.AddScreen(new TestScreen("skipped", serializable: false));
			manager.AddScreen(new TestScreen("second"));
			manager.SerializeState();

			var restored = game.NewScreenManager();
			Assert.True(restored.DeserializeState(game.Session));
			Assert.Equal(new[] { "first", "second" }, restored.GetScreens().Select(s => ((TestScreen)s).Data));
			Assert.All(restored.GetScreens(), s => Assert.Equal(1, ((TestScreen)s).Loads));
		}

		[Fact]
		public void UnreadableStateIsDeleted()
		{
			using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// The stored list names a screen type that does not exist, so the saved state
				// can't be restored.
				storage.CreateDirectory("ScreenManager");
				using (var stream = storage.CreateFile(Path.Combine("ScreenManager", "ScreenList.dat")))
					new BinaryWriter(stream).Write("No.Such.Screen");
			}

			var manager = game.NewScreenManager();
			// A failed restore returns false and leaves no files in the ScreenManager folder.
			Assert.False(manager.DeserializeState());

			using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
				Assert.Empty(storage.GetFileNames(Path.Combine("ScreenManager", "*")));
		}

		[Fact]
		public void TraceWritesTheScreensOnTheStack()
		{
			var manager = game.NewScreenManager();
			manager.AddScreen(new TestScreen());
			manager.AddScreen(new TestScreen());
			var output = new StringWriter();
			var listener = new TextWriterTraceListener(output);
			Trace.Listeners.Add(listener);

			// An update with tracing off writes nothing; with tracing on, one line lists the
			// stacked screens' type names joined by commas.
			manager.Update(Elapsed(16));
			manager.TraceEnabled = true;
			manager.Update(Elapsed(16));
			Trace.Listeners.Remove(listener);
			// Flush pushes the text into the StringWriter before it is read.
			listener.Flush();

			Assert.Equal("TestScreen, TestScreen" + Environment.NewLine, output.ToString());
		}

		[Fact]
		public void InputIsReadOnceAFrameAndTheLastStatesFollow()
		{
			var manager = game.NewScreenManager();
			var screen = new TestScreen();
			manager.AddScreen(screen);
			// The fixture's shared InputState, which the manager hands to its screens, as the Same
			// assert shows.
			var input = game.Update.Input;
			input.CurrentKeyboardStates[0] = new KeyboardState(Keys.A);
			input.CurrentMouseState = new MouseState(7, 9, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

			// Reading input moves the planted states into the Last states, refills the Current
			// ones from the devices and clears Gestures. Here the devices show neither A nor the
			// left button.
			manager.Update(Elapsed(16));

			Assert.Same(input, screen.Input);
			Assert.True(input.LastKeyboardStates[0].IsKeyDown(Keys.A));
			Assert.False(input.CurrentKeyboardStates[0].IsKeyDown(Keys.A));
			Assert.Equal(new Point(7, 9), input.LastMouseState.Position);
			Assert.Equal(ButtonState.Released, input.CurrentMouseState.LeftButton);
			Assert.Empty(input.Gestures);
		}

		[Fact]
		public void KeyBindingFiresPressedHeldAndReleased()
		{
			var fired = new List<string>();
			var binding = new KeyBinding(Keys.Space, () => fired.Add("pressed"), () => fired.Add("held"), () => fired.Add("released"));
			var input = game.Update.Input;
			var up = new KeyboardState();
			var down = new KeyboardState(Keys.Space);

			// The four frames take the key from up to down, then held, released and idle; across
			// them the callbacks fire in the order held, pressed, held, released.
			foreach (var (last, current) in new[] { (up, down), (down, down), (down, up), (up, up) })
			{
				input.LastKeyboardStates[0] = last;
				input.CurrentKeyboardStates[0] = current;
				binding.HandleInput(game.Update);
			}

			Assert.Equal(new[] { "held", "pressed", "held", "released" }, fired);
			// A binding whose three callbacks are all null is rejected, but one non-null callback
			// is enough; each binding gets its own non-empty Guid.
			Assert.Throws<ArgumentNullException>(() => new KeyBinding(Keys.Space, null, null, null));
			Assert.NotEqual(Guid.Empty, binding.Guid);
			Assert.NotEqual(binding.Guid, new KeyBinding(Keys.Space, null, null, () => { }).Guid);
		}
	}
}
