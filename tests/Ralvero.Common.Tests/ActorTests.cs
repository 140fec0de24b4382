/*
 * Exercises actors, actor pools and clusters on a shared game fixture. The constructor resets the
 * fixture's camera and writes the textures, sprites, animation sets and sound bank that the tests
 * load by name. Each test sets the elapsed time with Tick and then hands the fixture's update
 * context to the actor or pool. The helpers clone loaded assets so that no two actors share one.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ralvero.Common.Asset;
using Xunit;

namespace Ralvero.Common.Tests
{
	/// <summary>
	/// xUnit does not run tests of one collection in parallel, which matters here because these
	/// tests share the fixture and its camera.
	/// </summary>
	[Collection("Game")]
	public class ActorTests
	{
		readonly GameFixture game;

		public ActorTests(GameFixture game)
		{
			this.game = game;
			// Other tests move the shared camera or set its limits, so each test starts with an
			// unlimited camera at the origin.
			var camera = game.Session.Camera;
			camera.Limits = null;
			camera.Position = Vector2.Zero;
			Xnb.Texture("Textures/box", 10, 10, Color.White);
			// Only the top-left 5 by 5 quarter of this texture is opaque, and the collision test
			// relies on that.
			Xnb.Texture("Textures/corner", 10, 10, (x, y) => x < 5 && y < 5 ? Color.White : Color.Transparent);
			Xnb.Sprite("Sprites/box", "Textures/box");
			Xnb.Sprite("Sprites/corner", "Textures/corner");
			Xnb.AnimationSet("Sets/spark", "Hit");
			Xnb.AnimationSet("Sets/ship", "Default");
			Xnb.Sound("Sounds/pop", "pop");
			Xnb.Named("Banks/pops", Xnb.Name<SoundBankReader>(), "pops", new[] { "Sounds/pop" });
		}

		T Load<T>(string asset) => game.Session.Content.Load<T>(asset);

		ControllableActor<Sprite> Actor(string sprite, Vector2 position)
		{
			// The content manager keeps one instance per asset name, so the sprite is cloned to
			// give each actor its own.
			var actor = new ControllableActor<Sprite> { Sprites = new Asset<Sprite> { AssetContainer = (Sprite)Load<Sprite>(sprite).Clone() }, Enabled = true, Visible = true };
			actor.Position = position;
			return actor;
		}

		T Reusable<T>(string set = "Sets/spark") where T : Actor<AnimationSet>, new()
		{
			// The constraint does not expose SoundBank, so it is set through dynamic binding; a T
			// without that property fails at run time.
			dynamic actor = new T { Name = "spark", Sprites = new Asset<AnimationSet> { AssetContainer = (AnimationSet)Load<AnimationSet>(set).Clone() } };
			actor.SoundBank = new Asset<SoundBank> { AssetContainer = (SoundBank)Load<SoundBank>("Banks/pops").Clone() };
			return actor;
		}

		class Target : ReusableAnimatedActor
		{
			public List<(Vector2, ICollisionActor)> Hits = new List<(Vector2, ICollisionActor)>();
			public override void CollisionOccured(Vector2 position, ICollisionActor target) => Hits.Add((position, target));
		}

		[Fact]
		public void MovingActorAcceleratesUpToMaxSpeedAndDecelerates()
		{
			var actor = Actor("Sprites/box", new Vector2(100, 100));
			actor.MaxSpeed = 5;
			actor.Acceleration = new Vector2(1000, 0);
			// One second at an acceleration of 1000 far exceeds MaxSpeed, so the test expects the
			// velocity capped at 5 and the position moved by that 5.
			game.Tick(1000);
			actor.Update(game.Update);
			Assert.Equal(new Vector2(5, 0), actor.Velocity);
			Assert.Equal(new Vector2(105, 100), actor.Position);
			Assert.Equal(actor.Position, actor.Sprite.Position);
			Assert.True(actor.OnScreen);

			actor.Acceleration = Vector2.Zero;
			actor.Decelerate = true;
			actor.ThrusterPower = 10;
			actor.Mass = 1;
			game.Tick(100);
			actor.Update(game.Update);
			// The test expects this 100 ms step to remove 0.1 of speed, and the smaller 0.05 set
			// after it to settle at exactly zero.
			Assert.Equal(4.9f, actor.Velocity.X, 3);
			actor.Velocity = new Vector2(0.05f, 0);
			actor.Update(game.Update);
			Assert.Equal(Vector2.Zero, actor.Velocity);

			actor.Position = new Vector2(-50, 0);
			actor.Update(game.Update);
			Assert.False(actor.OnScreen);
		}

		[Fact]
		public void ClampToScreenKeepsTheActorInsideTheMovedCamera()
		{
			var camera = game.Session.Camera;
			camera.Position = new Vector2(1000, 500);
			var actor = Actor("Sprites/box", new Vector2(5000, 5000));
			actor.ClampToScreen = true;
			game.Tick(16);

			actor.Update(game.Update);

			// The actor placed far past the moved camera is expected to come back with its 10 by
			// 10 box against the camera's bottom-right edge.
			Assert.Equal(new Vector2(camera.Bounds.Right - 10, camera.Bounds.Bottom - 10), actor.Position);
			Assert.True(camera.Bounds.Contains(actor.BoundingBox));
		}

		[Fact]
		public void RotateTowardsTurnsToFaceTheTarget()
		{
			var actor = Actor("Sprites/box", Vector2.Zero);
			var target = Actor("Sprites/box", new Vector2(100, 0));
			actor.RotationSpeed = 0.1f;

			for (int i = 0; i < 30; i++) actor.RotateTowardsActor(target);
			Assert.InRange(actor.Angle, MathHelper.PiOver2 - 0.1f, MathHelper.PiOver2 + 0.1f);

			for (int i = 0; i < 30; i++) actor.RotateTowardsPosition(new Vector2(0, 100));
			Assert.InRange(MathHelper.WrapAngle(actor.Angle - MathHelper.Pi), -0.1f, 0.1f);
		}

		[Fact]
		public void KeyBindingsMoveAControllableActorInTheSameUpdate()
		{
			var actor = Actor("Sprites/box", Vector2.Zero);
			actor.KeyBindings.Add(new KeyBinding(Keys.Right, null, () => actor.Velocity = new Vector2(2, 0), null));
			// Right up in the last state and down in the current one is how a fresh press shows in
			// InputState.
			game.Update.Input.LastKeyboardStates[0] = new KeyboardState();
			game.Update.Input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Right);
			game.Tick(16);

			actor.Update(game.Update);

			// Position 2 after a single update shows that the velocity set by the binding's action
			// was used by that same update.
			Assert.Equal(new Vector2(2, 0), actor.Position);
		}

		[Fact]
		public void CollidesWithByBoxSphereAndPixels()
		{
			var a = Actor("Sprites/corner", Vector2.Zero);
			var b = Actor("Sprites/corner", new Vector2(8, 8));

			// At (8,8) the boxes overlap in the square from 8 to 10, centred on the reported
			// (9,9). The opaque quarters, 0 to 5 and 8 to 13, never meet, so the pixel check
			// fails.
			Assert.True(a.CollidesWith(b, CollisionAccuracy.BoundingBox, out Vector2 hit));
			Assert.Equal(new Vector2(9, 9), hit);
			Assert.False(a.CollidesWith(b, CollisionAccuracy.BoundingSphere, out _));
			Assert.False(a.CollidesWith(b, CollisionAccuracy.Accurate, out _));

			b.Position = new Vector2(3, 3);
			Assert.True(a.CollidesWith(b, CollisionAccuracy.BoundingSphere, out hit));
			Assert.Equal(new Vector2(6, 6), hit);
			Assert.True(a.CollidesWith(b, CollisionAccuracy.Accurate, out hit));
			Assert.Equal(new Vector2(3, 3), hit);

			b.Position = new Vector2(20, 0);
			Assert.False(a.CollidesWith(b, CollisionAccuracy.BoundingBox, out hit));
		}

		[Fact]
		public void FindClosestTargetSkipsTheActorItself()
		{
			var actor = Actor("Sprites/box", Vector2.Zero);
			var near = Actor("Sprites/box", new Vector2(10, 0));
			var far = Actor("Sprites/box", new Vector2(50, 0));

			// The actor is at distance zero from itself and must be skipped, so near wins; a list
			// holding only the actor yields null.
			Assert.Same(near, actor.FindClosestTarget(new List<ControllableActor<Sprite>> { actor, far, near }));
			Assert.Null(actor.FindClosestTarget(new List<ControllableActor<Sprite>> { actor }));
			Assert.Same(far, actor.FindClosestTarget(new List<ControllableActor<Sprite>> { far }));
		}

		[Fact]
		public void PoolHandsOutFreeClonesAndRunsEnabledActors()
		{
			var original = Reusable<ReusableAnimatedActor>("Sets/ship");
			var pool = new ActorPool();
			pool.AddActorToPool(original, 2);
			Assert.Equal(2, pool.Count);

			var first = pool.GetFirstAvailableActor<ReusableAnimatedActor>("spark");
			Assert.NotSame(original, first);
			first.Enabled = true;
			first.Position = new Vector2(20, 20);
			var second = pool.GetFirstAvailableActor<ReusableAnimatedActor>();
			Assert.NotSame(first, second);
			Assert.Null(pool.GetFirstAvailableActor<ReusableAnimatedActor>("other"));
			Assert.Null(pool.GetFirstAvailableActor<ReusableAnimatedMovingActor>());
			Assert.Equal(new[] { first }, pool.GetEnabledActors<ReusableAnimatedActor>());

			game.Tick(16);
			pool.Update(game.Update);
			Assert.True(first.Visible);
			Assert.False(second.Visible);
			// Render returns a 64-pixel-wide frame indexed y * 64 + x. The enabled clone at
			// (20,20) covers (21,21), while (1,1) stays black.
			var pixels = game.Render(pool.Draw);
			Assert.Equal(Color.Red, pixels[21 * 64 + 21]);
			Assert.Equal(Color.Black, pixels[1 * 64 + 1]);

			pool.RemoveActorFromPool(first);
			Assert.Empty(pool.GetEnabledActors<ReusableAnimatedActor>());
		}

		[Fact]
		public void PoolCollisionsTellBothActorsOnce()
		{
			var pool = new ActorPool();
			var others = new ActorPool();
			var hit = Reusable<Target>("Sets/ship");
			var missed = Reusable<Target>("Sets/ship");
			var idle = Reusable<Target>("Sets/ship");
			var other = Reusable<Target>("Sets/ship");
			pool.AddActorToPool(hit);
			pool.AddActorToPool(missed);
			pool.AddActorToPool(idle);
			others.AddActorToPool(other);
			hit.Enabled = missed.Enabled = other.Enabled = true;
			hit.Position = new Vector2(12, 12);
			missed.Position = new Vector2(40, 40);
			other.Position = new Vector2(10, 10);

			ActorPool.SearchAndTriggerCollisions<Target, Target>(pool, others, CollisionAccuracy.BoundingBox);

			Assert.Equal(new[] { (new Vector2(13, 15), (ICollisionActor)other) }, hit.Hits);
			Assert.Equal(new[] { (new Vector2(13, 15), (ICollisionActor)hit) }, other.Hits);
			Assert.Empty(missed.Hits);

			// This overload takes one actor as the other side. The test expects no hit where idle
			// starts, but a hit from missed once idle sits on it, even though idle is never
			// enabled.
			ActorPool.SearchAndTriggerCollisions<Target, Target>(pool, idle, CollisionAccuracy.BoundingBox);
			Assert.Empty(idle.Hits);
			idle.Position = new Vector2(40, 40);
			ActorPool.SearchAndTriggerCollisions<Target, Target>(pool, idle, CollisionAccuracy.BoundingBox);
			Assert.Equal(new[] { (ICollisionActor)missed }, idle.Hits.Select(h => h.Item2));
		}

		[Fact]
		public void ClusterBurstsWhatThePoolHasFreeOverTheArea()
		{
			var pool = new ActorPool();
			pool.AddActorToPool(Reusable<ReusableAnimatedActor>(), 3);
			var cluster = new ActorCluster("spark") { Fragments = new List<ClusterFragment> { new ClusterFragment("Hit", "pop", 5, 6, 100, 101) } };

			// Only 3 sparks are free, so all three and no more are expected to burst. Each lands
			// inside x 10 to 39 and y 20 to 59, the 30 by 40 rectangle at (10,20).
			cluster.Activate<ReusableAnimatedActor>(pool, new Rectangle(10, 20, 30, 40));

			var sparks = pool.GetEnabledActors<ReusableAnimatedActor>();
			Assert.Equal(3, sparks.Count);
			Assert.All(sparks, s =>
			{
				Assert.InRange(s.Position.X, 10, 39);
				Assert.InRange(s.Position.Y, 20, 59);
				Assert.Equal(100, s.MillisecondsBeforeActivation);
				Assert.True(s.Sprites.AssetContainer.Active);
				Assert.Equal(s.Position, s.Sprites.AssetContainer.Position);
			});

			var ship = Reusable<ReusableAnimatedActor>("Sets/ship");
			ship.Position = new Vector2(100, 100);
			var more = new ActorPool();
			more.AddActorToPool(Reusable<ReusableAnimatedActor>(), 2);
			// The clone is deep: changing its fragment leaves the original's minimum at 5.
			var copy = (ActorCluster)cluster.Clone();
			copy.Fragments[0].MinAnimations = 1;
			copy.Fragments[0].MaxAnimations = 2;
			Assert.Equal(5, cluster.Fragments[0].MinAnimations);
			copy.Activate<ReusableAnimatedActor>(more, ship);
			var spark = Assert.Single(more.GetEnabledActors<ReusableAnimatedActor>());
			Assert.True(ship.BoundingBox.Contains(spark.Position));
		}

		/// <summary>
		/// Takes one reusable actor through its pooled life: hidden during its 100 ms delay and
		/// shown with its queued sound after it. It stays unavailable to the pool while running,
		/// then ends disabled, hidden and free again once its animation has been drawn.
		/// </summary>
		void ReusableLifeCycle<T>() where T : Actor<AnimationSet>, IPoolableActor, new()
		{
			dynamic actor = Reusable<T>();
			var pool = new ActorPool();
			pool.AddActorToPool((T)actor);
			AnimationSet set = actor.Sprites.AssetContainer;
			Sound pop = actor.SoundBank.AssetContainer.Sounds[0];
			set.QueueAnimation("Hit");
			actor.SoundBank.AssetContainer.QueSound("pop");
			actor.MillisecondsBeforeActivation = 100;
			actor.Enabled = true;

			// 60 ms leaves the 100 ms delay unfinished; the next 60 ms takes it to 120, so the
			// actor shows and the sound starts.
			game.Tick(60);
			actor.Update(game.Update);
			Assert.False(actor.Visible);
			Assert.False(pop.IsPlaying);
			game.Tick(60);
			actor.Update(game.Update);
			Assert.True(actor.Visible);
			Assert.True(pop.IsPlaying);
			// The next update does not restart the stopped sound, so a queued sound plays once.
			pop.Stop();
			actor.Update(game.Update);
			Assert.False(pop.IsPlaying);
			Assert.Null(pool.GetFirstAvailableActor<T>());

			game.Render(d => actor.Draw(d));
			actor.Update(game.Update);
			Assert.False(actor.Enabled);
			Assert.False(actor.Visible);
			Assert.Same(actor, pool.GetFirstAvailableActor<T>());

			var clone = (T)((IDeepCloneable)actor).Clone();
			clone.Position = new Vector2(7, 7);
			Assert.Equal(Vector2.Zero, actor.Position);
			Assert.NotSame(actor.Sprites.AssetContainer, clone.Sprites.AssetContainer);
		}

		[Fact]
		public void ReusableActorsWaitShowPlayOnceAndFreeThemselves()
		{
			ReusableLifeCycle<ReusableAnimatedActor>();
			ReusableLifeCycle<ReusableAnimatedMovingActor>();
		}
	}
}
