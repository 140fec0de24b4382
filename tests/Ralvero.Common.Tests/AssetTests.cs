/*
 * Tests sprites, animations, animation sets, sounds, sound banks and asset references, loaded
 * through the content pipeline from files that the constructor and tests write with Xnb. Drawing
 * is checked on the frame that Render returns, which is 64 pixels wide and indexed y * 64 + x.
 * Each type's Clone is checked for keeping its own state.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoundEffectInstance = Microsoft.Xna.Framework.Audio.SoundEffectInstance;
using Ralvero.Common.Asset;
using Xunit;

namespace Ralvero.Common.Tests
{
	[Collection("Game")]
	public class AssetTests
	{
		readonly GameFixture game;

		public AssetTests(GameFixture game)
		{
			this.game = game;
			// Left half red, right half blue, so source rectangles can be told apart by colour.
			Xnb.Texture("Textures/halves", 8, 8, (x, y) => x < 4 ? Color.Red : Color.Blue);
			Xnb.Texture("Textures/square", 4, 4, Color.White);
			Xnb.Texture("Textures/faint", 4, 4, new Color(255, 255, 255, 100));
		}

		T Load<T>(string asset) => game.Session.Content.Load<T>(asset);

		/// <summary>
		/// Reads the private sound instance through reflection, so the tests check the volume
		/// actually given to playback rather than the Volume property.
		/// </summary>
		static float Volume(Sound sound) =>
			((SoundEffectInstance)typeof(Sound).GetField("soundInstance", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound)).Volume;

		[Fact]
		public void SpriteDrawsItsSourceRectangleAtItsPosition()
		{
			Xnb.Sprite("Sprites/blue", "Textures/halves", new Rectangle(4, 0, 4, 8), position: new Vector2(10, 10));
			var sprite = Load<Sprite>("Sprites/blue");

			var pixels = game.Render(sprite.Draw);

			// The source rectangle (4,0,4,8) takes the blue half and is drawn from (10,10) over x
			// 10 to 13 and y 10 to 17. So (11,12) is blue, and (14,12), past its width, is black.
			Assert.Equal(Color.Blue, pixels[12 * 64 + 11]);
			Assert.Equal(Color.Black, pixels[12 * 64 + 14]);
			Assert.DoesNotContain(Color.Red, pixels);
			Assert.Equal(new Rectangle(10, 10, 4, 8), sprite.Bounds);
			Assert.Equal(new[] { 4, 8 }, new[] { sprite.ImageArray.GetLength(0), sprite.ImageArray.GetLength(1) });
			Assert.All(sprite.ImageArray.Cast<Color>(), c => Assert.Equal(Color.Blue, c));

			sprite.Scale = 2;
			// At scale 2 the sprite covers x 10 to 17 and y 10 to 25, so (17,25) is its last
			// pixel.
			Assert.Equal(Color.Blue, game.Render(sprite.Draw)[25 * 64 + 17]);

			var clone = (Sprite)sprite.Clone();
			clone.Position = new Vector2(30, 30);
			Assert.Equal(new Vector2(10, 10), sprite.Position);
			// The clone keeps scale 2, hence its 8 by 16 size, while moving it leaves the original
			// where it was.
			Assert.Equal(new Rectangle(30, 30, 8, 16), clone.Bounds);

			var plain = new PlainSprite(Load<Texture2D>("Textures/square")) { Color = Color.White };
			Assert.Equal(Color.White, game.Render(plain.Draw)[3 * 64 + 3]);
		}

		class PlainSprite : Sprite
		{
			public PlainSprite(Texture2D texture) => Texture = texture;
		}

		[Fact]
		public void SpriteWithoutSourceRectangleIsTheWholeTextureAroundItsOrigin()
		{
			Xnb.Sprite("Sprites/whole", "Textures/halves", origin: new Vector2(2, 3), position: new Vector2(10, 10));
			var sprite = Load<Sprite>("Sprites/whole");

			Assert.Null(sprite.TextureSourceRect);
			// The origin (2,3) is placed at the position (10,10), so the whole 8 by 8 texture
			// starts at (8,7).
			Assert.Equal(new Rectangle(8, 7, 8, 8), sprite.Bounds);
			Assert.Equal(new[] { 8, 8 }, new[] { sprite.ImageArray.GetLength(0), sprite.ImageArray.GetLength(1) });
			Assert.Equal(new Vector2(10, 10), Vector2.Transform(new Vector2(2, 3), sprite.Transform));

			sprite.Rotation = MathHelper.PiOver2;
			// Turned by PiOver2, texture point (3,3), one step right of the origin, lands one step
			// below the position. Likewise, screen pixel (6,14) comes from texture point (6,7) in
			// the blue half.
			Assert.Equal(new Vector2(10, 11), Vector2.Transform(new Vector2(3, 3), sprite.Transform), new Vector2Comparer());
			Assert.Equal(Color.Blue, game.Render(sprite.Draw)[14 * 64 + 6]);
		}

		[Fact]
		public void SpritesCollidePixelByPixelAboveTheirAlphaThresholds()
		{
			Xnb.Sprite("Sprites/a", "Textures/square", position: new Vector2(10, 10));
			Xnb.Sprite("Sprites/b", "Textures/square", position: new Vector2(12, 13));
			Xnb.Sprite("Sprites/faint", "Textures/faint", position: new Vector2(12, 13));
			var a = Load<Sprite>("Sprites/a");
			var b = Load<Sprite>("Sprites/b");
			var faint = Load<Sprite>("Sprites/faint");

			Assert.True(Sprite.SpritesCollide(a, b, 0, 0, out Vector2 hit));
			// Squares at (10,10) and (12,13) first overlap at (12,13), which is reported as the
			// hit point.
			Assert.Equal(new Vector2(12, 13), hit);
			Assert.True(Sprite.SpritesCollide(a, faint, 0, 99, out _));
			// The faint texture has alpha 100, so it collides with a threshold of 99 but not 100:
			// alpha must exceed the threshold.
			Assert.False(Sprite.SpritesCollide(a, faint, 0, 100, out _));

			b.Position = new Vector2(14, 10);
			// Moved to (14,10), b starts just past a's last column 13, so the sprites miss and the
			// point comes back as zero.
			Assert.False(Sprite.SpritesCollide(a, b, 0, 0, out hit));
			Assert.Equal(Vector2.Zero, hit);
		}

		[Fact]
		public void AnimationStepsEveryTimesToDrawFramesAndLoopsOrFinishes()
		{
			Xnb.Sprite("Sprites/left", "Textures/halves", new Rectangle(0, 0, 4, 8));
			Xnb.Sprite("Sprites/right", "Textures/halves", new Rectangle(4, 0, 4, 8));
			Xnb.Animation("Animations/once", false, 1, "Sprites/left", "Sprites/right");
			var once = Load<Animation>("Animations/once");
			var loop = (Animation)once.Clone();
			loop.Loop = true;

			var frames = new System.Collections.Generic.List<string>();
			var pixels = game.Render(d => { for (int i = 0; i < 5; i++) { frames.Add(once.CurrentSpriteFrame.Name); once.Draw(d); } });
			// Each frame name is recorded before its draw. The test expects each frame held for
			// two draws and the last frame kept once the non-looping animation ends.
			Assert.Equal(new[] { "left", "left", "right", "right", "right" }, frames);
			Assert.True(once.FinishedLoop);
			Assert.Equal(Color.Blue, pixels[3 * 64 + 1]);

			game.Render(d => { for (int i = 0; i < 3; i++) loop.Draw(d); });
			Assert.Equal("left", loop.CurrentSpriteFrame.Name);
			Assert.False(loop.FinishedLoop);
			Assert.NotSame(once.Sprites[0], loop.Sprites[0]);

			once.Reset(new Vector2(5, 6));
			Assert.False(once.FinishedLoop);
			Assert.Equal("left", once.CurrentSpriteFrame.Name);
			// Reset restarts the animation and moves every frame's sprite to the given position.
			Assert.All(once.Sprites, s => Assert.Equal(new Vector2(5, 6), s.Position));
		}

		AnimationSet LoadSet(string asset, params string[] animations)
		{
			Xnb.AnimationSet(asset, animations);
			return Load<AnimationSet>(asset);
		}

		[Fact]
		public void AnimationSetPlaysItsQueueThenFallsBackToDefault()
		{
			var set = LoadSet("Sets/queue", "Default", "Hit", "Jump");
			Assert.Equal(0f, set.Rotation);
			set.Position = new Vector2(20, 20);
			set.QueueAnimation("Hit");
			set.QueueAnimation("Jump");

			Assert.Equal(new Vector2(20, 20), set.Position);
			Assert.Equal(new Rectangle(20, 20, 4, 8), set.Bounds);
			var pixels = game.Render(set.Draw);
			Assert.Equal(Color.Blue, pixels[22 * 64 + 21]);
			// After one draw the set is expected to expose the frame of Jump, the second queued
			// animation.
			Assert.Same(set.GetAnimationByName("Jump").CurrentSpriteFrame.ImageArray, set.ImageArray);

			set.SkipToNextAnimation();
			Assert.True(set.Active);
			// Skipping past the queue falls back to Default, so the set stays active and draws
			// red.
			Assert.Equal(Color.Red, game.Render(set.Draw)[22 * 64 + 21]);

			set.QueueAnimation("Hit");
			set.QueueAnimation("Jump", true);
			game.Render(set.Draw);
			Assert.Equal(Color.Red, game.Render(set.Draw)[22 * 64 + 21]);
			Assert.Throws<InvalidOperationException>(() => set.QueueAnimation("Missing"));
			Assert.Null(set.GetAnimationByName("Missing"));
		}

		[Fact]
		public void AnimationSetWithoutDefaultIsInactiveOnceItsQueueEnds()
		{
			var set = LoadSet("Sets/burst", "Hit");
			var clone = (AnimationSet)set.Clone();
			Assert.False(set.Active);
			Assert.False(new AnimationSet().Active);

			set.QueueAnimation("Hit");
			Assert.True(set.Active);
			Assert.False(clone.Active);
			Assert.NotSame(set.GetAnimationByName("Hit"), clone.GetAnimationByName("Hit"));

			game.Render(set.Draw);
			// With no Default to fall back on, the set goes inactive once its queued Hit has been
			// drawn.
			Assert.False(set.Active);
		}

		[Fact]
		public void SoundPlaysByItsDistanceMode()
		{
			Xnb.Sound("Sounds/ping", "ping", volume: 0.5f);
			var sound = Load<Sound>("Sounds/ping");
			var camera = game.Update.Camera;
			camera.Limits = null;
			camera.Position = Vector2.Zero;

			// MasterLevelVolume is static and shared across tests, so it is set back to 1 right
			// after. Even at (5000,5000), the test expects 0.25, the sound's 0.5 times the master
			// 0.5.
			SessionContext.MasterLevelVolume = 0.5f;
			sound.Play(new Vector2(5000, 5000), game.Update);
			Assert.True(sound.IsPlaying);
			Assert.Equal(0.25f, Volume(sound));
			sound.Stop();
			Assert.False(sound.IsPlaying);
			SessionContext.MasterLevelVolume = 1f;

			sound.Distance = 0;
			sound.Play(new Vector2(10, 10), game.Update);
			Assert.Equal(0.5f, Volume(sound));
			sound.Play(new Vector2(5000, 10), game.Update);
			// With Distance 0 the test expects full volume near the camera and silence at x 5000.
			Assert.Equal(0f, Volume(sound));

			camera.Limits = new Rectangle(0, 0, 2000, 1000);
			sound.Distance = 2000;
			sound.Play(new Vector2(0, 0), game.Update);
			Assert.Equal(0.5f * 0.75f, Volume(sound), 3);
			sound.Play(new Vector2(9000, 0), game.Update);
			Assert.Equal(0f, Volume(sound));
			camera.Limits = null;

			var clone = (Sound)sound.Clone();
			Assert.Equal((sound.Name, sound.Volume, sound.Distance), (clone.Name, clone.Volume, clone.Distance));
			Assert.False(clone.IsPlaying);
			clone.Play();
			Assert.True(clone.IsPlaying);
		}

		[Fact]
		public void SoundBankQueuesAndPlaysItsSounds()
		{
			Xnb.Sound("Sounds/one", "one");
			Xnb.Sound("Sounds/two", "two");
			Xnb.Named("Banks/pair", Xnb.Name<SoundBankReader>(), "pair", new[] { "Sounds/one", "Sounds/two" });
			var bank = Load<SoundBank>("Banks/pair");
			Assert.Equal(new[] { "one", "two" }, bank.Sounds.Select(s => s.Name));
			// The bank holds its own copies, not the instances that the content manager hands out.
			Assert.NotSame(Load<Sound>("Sounds/one"), bank.Sounds[0]);

			bank.Play();
			Assert.DoesNotContain(bank.Sounds, s => s.IsPlaying);
			Assert.True(bank.QueSound("two"));
			Assert.False(bank.QueSound("three"));
			bank.Play(Vector2.Zero, game.Update);
			Assert.True(bank.Sounds[1].IsPlaying);
			Assert.False(bank.Sounds[0].IsPlaying);

			bank.Play("one");
			Assert.True(bank.Sounds[0].IsPlaying);
			Assert.True(bank.QueRandomSound());
			bank.PlayRandom();

			var clone = (SoundBank)bank.Clone();
			Assert.NotSame(bank.Sounds[0], clone.Sounds[0]);
			Assert.False(clone.Sounds[0].IsPlaying);

			var empty = new SoundBank();
			Assert.False(empty.QueRandomSound());
			// An empty bank queues nothing, and PlayRandom on it is expected not to throw.
			empty.PlayRandom();
		}

		[Fact]
		public void AssetLoadsItsContainerFromPathAndName()
		{
			Xnb.Sprite("Sprites/Ships/ship", "Textures/square");
			// The asset reader reads a name and then a path; an empty name leaves the container
			// null.
			Xnb.Write("Assets/ship", new[] { Xnb.Name<AssetContentReader<Sprite>>() }, w => { w.Write("ship"); w.Write("Sprites/Ships"); });
			Xnb.Write("Assets/none", new[] { Xnb.Name<AssetContentReader<Sprite>>() }, w => { w.Write(""); w.Write("Sprites/Ships"); });

			var asset = Load<Asset<Sprite>>("Assets/ship");
			Assert.Equal("ship", asset.AssetContainer.Name);
			Assert.Null(Load<Asset<Sprite>>("Assets/none").AssetContainer);

			var clone = (Asset<Sprite>)asset.Clone();
			Assert.NotSame(asset.AssetContainer, clone.AssetContainer);
			Assert.Equal("Sprites/Ships", clone.Path);
		}

		[Fact]
		public void SpriteCollectionFindsASpriteByName()
		{
			Xnb.Sprite("Sprites/Sheet/red", "Textures/square");
			Xnb.Sprite("Sprites/Sheet/blue", "Textures/halves");
			Xnb.Write("Sheets/sheet", new[] { "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[" + Xnb.Name<SpriteCollection>() + "]]",
				"Microsoft.Xna.Framework.Content.ListReader`1[[" + Xnb.Name<Asset<Sprite>>() + "]]", Xnb.Name<AssetContentReader<Sprite>>() }, w =>
			{
				// Reference values in XNB begin with a 1-based index into the reader list. Here 2
				// selects the list reader, which is followed by its element count, and 3 selects
				// the asset reader for each element, which reads a name and a path.
				w.Write7BitEncodedInt(2);
				w.Write(2);
				foreach (string name in new[] { "red", "blue" })
				{
					w.Write7BitEncodedInt(3);
					w.Write(name);
					w.Write("Sprites/Sheet");
				}
			});

			var sheet = Load<SpriteCollection>("Sheets/sheet");
			Assert.Equal(8, sheet["blue"].Bounds.Width);
			Assert.Equal(4, sheet["red"].Bounds.Width);
		}
	}

	/// <summary>
	/// Treats vectors within 0.001 as equal so that rotated points can be matched despite rounding;
	/// every hash is 0, so Equals alone decides.
	/// </summary>
	class Vector2Comparer : System.Collections.Generic.IEqualityComparer<Vector2>
	{
		public bool Equals(Vector2 a, Vector2 b) => Vector2.Distance(a, b) < 0.001f;
		public int GetHashCode(Vector2 v) => 0;
	}
}
