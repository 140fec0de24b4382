/*
 * Tests for Camera2d, ParallaxLayer and Scene against the shared GameFixture. They check the
 * camera's world-to-screen mapping and its clamping, then draw layers and scenes into the
 * fixture's 64x64 render target and update them through its UpdateContext. The constructor writes
 * a 4x4 white texture and a sprite over it as XNB content, which the Actor helper loads. Pixels
 * are read at index y * 64 + x, so a sprite drawn at screen (x, y) covers x to x + 3 and y to y +
 * 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ralvero.Common.Asset;
using Ralvero.Common.Camera;
using Xunit;

namespace Ralvero.Common.Tests
{
	/// <summary>
	/// Shares the one GameFixture with the other "Game" classes; xUnit runs the classes of one
	/// collection one after another, not in parallel.
	/// </summary>
	[Collection("Game")]
	public class CameraTests
	{
		readonly GameFixture game;
		/// <summary>
		/// Passed as the comparer to the asserts after a rotation or a round trip, where float
		/// rounding can defeat exact equality.
		/// </summary>
		static readonly Vector2Comparer Near = new Vector2Comparer();

		public CameraTests(GameFixture game)
		{
			this.game = game;
			// xUnit builds a new instance for each test, so these files are written again before
			// every test.
			Xnb.Texture("Textures/square", 4, 4, Color.White);
			Xnb.Sprite("Sprites/camera", "Textures/square");
		}

		[Fact]
		public void CameraViewFollowsPositionParallaxZoomAndAngle()
		{
			var camera = new Camera2d(new Viewport(0, 0, 800, 480)) { Position = new Vector2(100, 50) };
			// At zoom 1 the camera's Position maps to the screen origin; with parallax 0.5 the
			// position counts half: (100, 50) - (50, 25) = (50, 25).
			Assert.Equal(Vector2.Zero, camera.WorldToScreen(new Vector2(100, 50), Vector2.One));
			Assert.Equal(new Vector2(50, 25), camera.WorldToScreen(new Vector2(100, 50), new Vector2(0.5f)));

			// At zoom 2 the mapping scales about the viewport centre (400, 240): (500, 290) minus
			// the position lands on the centre, and (510, 290), 10 units right of it, lands 20
			// pixels right.
			camera.Zoom = 2;
			Assert.Equal(new Vector2(400, 240), camera.WorldToScreen(new Vector2(500, 290), Vector2.One));
			Assert.Equal(new Vector2(420, 240), camera.WorldToScreen(new Vector2(510, 290), Vector2.One));
			// A quarter turn moves that 20-pixel offset from the x axis to the y axis, giving
			// (400, 260).
			camera.Angle = MathHelper.PiOver2;
			Assert.Equal(new Vector2(400, 260), camera.WorldToScreen(new Vector2(510, 290), Vector2.One), Near);

			var world = new Vector2(123, -45);
			// ScreenToWorld with the same parallax undoes WorldToScreen under the current zoom and
			// angle.
			Assert.Equal(world, camera.ScreenToWorld(camera.WorldToScreen(world, new Vector2(0.3f, 2)), new Vector2(0.3f, 2)), Near);
		}

		[Fact]
		public void CameraLimitsClampItsPositionAndLookAtCentres()
		{
			var camera = new Camera2d(new Viewport(0, 0, 800, 480)) { Limits = new Rectangle(0, 0, 2000, 1000) };
			// The clamp keeps the 800x480 view inside the 2000x1000 limits: X is at most 2000 -
			// 800 = 1200 and Y at least 0.
			camera.Position = new Vector2(5000, -10);
			Assert.Equal(new Vector2(1200, 0), camera.Position);

			camera.LookAt(new Vector2(1000, 500));
			Assert.Equal(new Vector2(400, 240), camera.WorldToScreen(new Vector2(1000, 500), Vector2.One));
			// Near the corner the clamp wins: 1990 - 400 is cut to 1200, and 990 - 240 = 750 is
			// cut to 1000 - 480 = 520.
			camera.LookAt(new Vector2(1990, 990));
			Assert.Equal(new Vector2(1200, 520), camera.Position);

			// Limits smaller than the viewport keep their corner but grow to the viewport size,
			// and at zoom 1 Bounds reports the same rectangle.
			camera.Limits = new Rectangle(10, 10, 100, 100);
			Assert.Equal(new Rectangle(10, 10, 800, 480), camera.Limits);
			Assert.Equal(new Rectangle(10, 10, 800, 480), camera.Bounds);
		}

		/// <summary>
		/// Each actor gets its own Clone of the loaded sprite; the scene test tints one Red and
		/// expects the actor drawn over it to stay White.
		/// </summary>
		ControllableActor<Sprite> Actor(Vector2 position)
		{
			var actor = new ControllableActor<Sprite> { Sprites = new Asset<Sprite> { AssetContainer = (Sprite)game.Session.Content.Load<Sprite>("Sprites/camera").Clone() }, Visible = true };
			actor.Position = position;
			return actor;
		}

		[Fact]
		public void ParallaxLayerDrawsItsVisibleItemsThroughItsViewAndUpdatesThem()
		{
			// Parallax 0.5 halves the camera's x of 20, so items draw 10 pixels left of their
			// world position: shown at (30, 10) covers pixel (21, 11), while hidden's spot (31,
			// 41) stays black.
			var camera = new Camera2d(new Viewport(0, 0, 64, 64)) { Position = new Vector2(20, 0) };
			var layer = new ParallaxLayer(camera, new Vector2(0.5f)) { Visible = true };
			var shown = Actor(new Vector2(30, 10));
			var hidden = Actor(new Vector2(40, 40));
			hidden.Visible = false;
			layer.Add(shown);
			layer.Add(hidden);
			Assert.Same(layer, shown.ParallaxLayer);

			var pixels = game.Render(layer.Draw, batch: false);
			Assert.Equal(Color.White, pixels[11 * 64 + 21]);
			Assert.Equal(Color.Black, pixels[41 * 64 + 31]);
			layer.Visible = false;
			Assert.All(game.Render(layer.Draw, batch: false), p => Assert.Equal(Color.Black, p));

			// The actor is enabled and moving, but a disabled layer skips its items, so the actor
			// stays at (30, 10) until the layer is enabled. GetEnabledItems leaves out hidden,
			// which was never enabled.
			shown.Enabled = true;
			shown.Velocity = new Vector2(1, 0);
			game.Tick(16);
			layer.Update(game.Update);
			Assert.Equal(new Vector2(30, 10), shown.Position);
			layer.Enabled = true;
			layer.Update(game.Update);
			Assert.Equal(new Vector2(31, 10), shown.Position);
			Assert.Equal(new[] { shown }, layer.GetEnabledItems());

			// The enabled Spawner adds an item to the layer during the layer's own Update, and the
			// pass still finishes; idle is disabled, so it is not updated.
			var spawner = new Spawner { Enabled = true };
			var idle = new Spawner();
			layer.Add(spawner);
			layer.Add(idle);
			layer.Update(game.Update);
			Assert.Equal((1, 0), (spawner.Updates, idle.Updates));
		}

		/// <summary>
		/// Adds a new item to its layer each time it is updated.
		/// </summary>
		class Spawner : IParallaxable
		{
			public int Updates;
			public bool Enabled { get; set; }
			/// <summary>
			/// Never drawn; it only changes the layer while the layer updates.
			/// </summary>
			public bool Visible => false;
			/// <summary>
			/// Set by ParallaxLayer.Add, as the assert on shown.ParallaxLayer shows; Update depends
			/// on it being set.
			/// </summary>
			public ParallaxLayer ParallaxLayer { get; set; }
			public void Draw(DrawContext context) { }

			public void Update(UpdateContext context)
			{
				Updates++;
				ParallaxLayer.Add(new Spawner());
			}
		}

		class TestScene : Scene
		{
			public TestScene(SessionContext context, params ParallaxLayer[] layers) : base(context)
			{
				// Layers keep the order given, and the scene draws them in that order.
				ParallaxLayers.AddRange(layers);
			}
		}

		[Fact]
		public void SceneRunsItsEnabledAndVisibleLayersInOrder()
		{
			var camera = new Camera2d(new Viewport(0, 0, 64, 64));
			// Only back is enabled, and only back and front are visible; off keeps its defaults,
			// which the asserts show are neither drawn nor updated.
			var back = new ParallaxLayer(camera) { Visible = true, Enabled = true };
			var front = new ParallaxLayer(camera) { Visible = true };
			var off = new ParallaxLayer(camera, Vector2.One, SpriteSortMode.Deferred, BlendState.Opaque);
			var actors = new[] { Actor(new Vector2(10, 10)), Actor(new Vector2(10, 10)), Actor(new Vector2(30, 30)) };
			actors[0].Sprites.AssetContainer.Color = Color.Red;
			back.Add(actors[0]);
			front.Add(actors[1]);
			off.Add(actors[2]);
			foreach (var actor in actors)
			{
				actor.Enabled = true;
				actor.Velocity = new Vector2(0, 1);
			}
			var scene = new TestScene(game.Session, back, front, off);

			// A scene that is not yet Visible draws nothing.
			Assert.All(game.Render(scene.Draw, batch: false), p => Assert.Equal(Color.Black, p));
			scene.Visible = scene.Enabled = true;
			var pixels = game.Render(scene.Draw, batch: false);
			// front draws after back, so its White actor covers back's Red one at the same spot;
			// hiding front shows the Red again.
			Assert.Equal(Color.White, pixels[11 * 64 + 11]);
			Assert.Equal(Color.Black, pixels[31 * 64 + 31]);
			front.Visible = false;
			Assert.Equal(Color.Red, game.Render(scene.Draw, batch: false)[11 * 64 + 11]);

			// Only the enabled back layer moves its actor by its velocity, from y 10 to 11.
			scene.Update(game.Update);
			Assert.Equal(new[] { 11f, 10f, 30f }, new[] { actors[0].Position.Y, actors[1].Position.Y, actors[2].Position.Y });
		}
	}
}
