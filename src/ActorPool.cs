/*
 * Keeps objects of mixed types in one list and hands out typed views with OfType. An actor counts
 * as free when it is not Enabled, which lets callers reuse it instead of allocating a new one.
 * Update and Draw forward the frame to enabled and visible members respectively. Static helpers
 * test enabled actors across pools, or against one target, and notify both sides of each hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Ralvero.Common
{
    public class ActorPool : CommonObject
    {
        #region Members
        /// <summary>
        /// Stored as object so different actor types can share a pool; every query filters by type.
        /// </summary>
        private List<object> Pool { get; set; }
        /// <summary>
        /// Counts every stored object, enabled or not and of any type.
        /// </summary>
        public int Count { get { return this.Pool.Count; } }
        #endregion Members

        #region Constructors
        public ActorPool()
        {
            this.Pool = new List<object>();
        }
        #endregion Constructors

        #region Methods
        public T GetFirstAvailableActor<T>() where T : IPoolableActor, IContextDrawable, IContextUpdatable
        {
            // DefaultIfEmpty adds a null to an empty pool, which OfType then drops. The result is
            // default(T) whenever no disabled T exists.
            return Pool.DefaultIfEmpty(null)
                .OfType<T>()
                .FirstOrDefault(item => !item.Enabled);
        }

        public T GetFirstAvailableActor<T>(string key) where T : IPoolableActor, IContextDrawable, IContextUpdatable
        {
            // The key must equal Name exactly, so actors must be named when added for this lookup
            // to find them.
            return Pool.DefaultIfEmpty(null)
                .OfType<T>()
                .FirstOrDefault(item => !item.Enabled && item.Name == key);
        }

        public List<T> GetEnabledActors<T>() where T : IPoolableActor, IContextDrawable, IContextUpdatable
        {
            return this.Pool.OfType<T>()
                .Where(item => item.Enabled)
                .ToList();
        }

        /// <summary>
        /// A null actor is ignored, and the given instance itself is stored.
        /// </summary>
        public void AddActorToPool<T>(T actor) where T : IPoolableActor, IDeepCloneable
        {
            if (actor != null)
            {
                this.Pool.Add(actor);
            }
        }

        public void AddActorToPool<T>(T actor, int instances) where T : IPoolableActor, IDeepCloneable
        {
            // Stores clones, not the given actor. Zero or negative instances add nothing, and null
            // clones are skipped.
            for (int i = 0; i < instances; i++)
            {
                var clone = actor.Clone();
                if (clone != null)
                {
                    this.Pool.Add(clone);
                }
            }
        }

        public void RemoveActorFromPool<T>(T actor) where T : IPoolableActor
        {
            // Removes the first equal entry; an absent actor is a no-op.
            this.Pool.Remove(actor);
        }

        public void Update(UpdateContext context)
        {
            // ToList takes a snapshot first, so an actor that disables itself during its update,
            // as Reset does, does not disturb the iteration.
            this.Pool.OfType<IContextUpdatable>()
                .Where(actor => actor.Enabled)
                .ToList()
                .ForEach(actor => actor.Update(context));
        }

        public void Draw(DrawContext context)
        {
            // Drawing depends on Visible only, matching Actor.Draw.
            this.Pool.OfType<IContextDrawable>()
                .Where(actor => actor.Visible)
                .ToList()
                .ForEach(actor => actor.Draw(context));
        }

        public static void SearchAndTriggerCollisions<T, U>(ActorPool poolA, ActorPool poolB, CollisionAccuracy accuracy)
            where T : IPoolableActor
            where U : IPoolableActor
        {
            // Either branch checks every enabled pair once. The inner list is rebuilt for each
            // outer actor, so iterating the pool with the smaller Count on the outside means fewer
            // rebuilds.
            if (poolA.Count < poolB.Count)
            {
                foreach (T actorA in poolA.GetEnabledActors<T>())
                {
                    foreach (U actorB in poolB.GetEnabledActors<U>())
                    {
                        CheckForCollisions(actorA, actorB, accuracy);
                    }
                }
            }
            else
            {
                foreach (U actorB in poolB.GetEnabledActors<U>())
                {
                    foreach (T actorA in poolA.GetEnabledActors<T>())
                    {
                        CheckForCollisions(actorA, actorB, accuracy);
                    }
                }
            }
        }

        public static void SearchAndTriggerCollisions<T, U>(ActorPool pool, U target, CollisionAccuracy accuracy)
            where T : IPoolableActor
            where U : ICollisionActor
        {
            // A null pool or target does nothing.
            if (target != null && pool != null)
            {
                foreach (T actorA in pool.GetEnabledActors<T>())
                {
                    CheckForCollisions(actorA, target, accuracy);
                }
            }
        }

        private static void CheckForCollisions<T, U>(T actorA, U actorB, CollisionAccuracy accuracy) where T : ICollisionActor where U : ICollisionActor
        {
            // On a hit, actorA is notified before actorB, and both receive the same collision
            // position.
            if (actorA.CollidesWith(actorB, accuracy, out Vector2 collisionPosition))
            {
                actorA.CollisionOccured(collisionPosition, actorB);
                actorB.CollisionOccured(collisionPosition, actorA);
            }
        }
        #endregion Methods
    }
}
