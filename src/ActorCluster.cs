/*
 * Spawns a burst of pooled animated actors inside a rectangle. Each fragment picks a random count,
 * and for each spawn it takes a free actor with the cluster's ActorName from the pool. That actor
 * is reset, queued with the fragment's animation and sound, placed at a random point, given a
 * random start delay and enabled. Clone produces an independent copy of the fragment list.
 */
using System.Collections.Generic;
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;

namespace Ralvero.Common
{
    public class ActorCluster : CommonObject, IDeepCloneable
    {
        #region Members
        public string ActorName { get; set; }
        public List<ClusterFragment> Fragments { get; set; }
        #endregion Members

        #region Constructors
        public ActorCluster()
            : base()
        {
        }

        public ActorCluster(string actorName)
            : this()
        {
            this.ActorName = actorName;
        }
        #endregion Constructors

        #region Methods
        public void Activate<T>(ActorPool actorPool, Actor<AnimationSet> actorToExplodeAround) where T : ReusableAnimatedActor
        {
            // The area is the given actor's bounding box, so its Sprites must be non-null.
            this.Activate<T>(actorPool, actorToExplodeAround.BoundingBox);
        }

        public void Activate<T>(ActorPool actorPool, Rectangle area) where T : ReusableAnimatedActor
        {
            foreach (ClusterFragment fragment in this.Fragments)
            {
                // Random.Next excludes the upper bound, so Min 2 and Max 5 spawn 2 to 4 actors.
                // Equal values spawn exactly Min, and Max below Min throws
                // ArgumentOutOfRangeException.
                int fragmentsToSpawn = SessionContext.RandomObject.Next(fragment.MinAnimations, fragment.MaxAnimations);

                for (int i = 0; i < fragmentsToSpawn; i++)
                {
                    // When the pool has no free actor with this name, that spawn is silently
                    // skipped.
                    var actor = actorPool.GetFirstAvailableActor<T>(this.ActorName);

                    if (actor != null)
                    {
                        // Reset runs first because it clears Enabled, Position and the delay;
                        // doing it afterwards would wipe the values set below.
                        actor.Reset();
                        actor.Sprites.AssetContainer.QueueAnimation(fragment.AnimationName);

                        // Only the container is null-checked, so SoundBank itself must be
                        // non-null.
                        if (actor.SoundBank.AssetContainer != null)
                        {
                            actor.SoundBank.AssetContainer.QueSound(fragment.SoundName);
                        }

                        // Right and Bottom are excluded by Random.Next, so the point lies in
                        // [Left,Right) by [Top,Bottom).
                        actor.Position = new Vector2(SessionContext.RandomObject.Next(area.Left, area.Right), SessionContext.RandomObject.Next(area.Top, area.Bottom));
                        // This delay also uses an exclusive upper bound, and the default 0..0
                        // range gives 0.
                        actor.MillisecondsBeforeActivation = SessionContext.RandomObject.Next(fragment.MinStartTime, fragment.MaxStartTime);
                        actor.Enabled = true;
                    }
                }
            }
        }

        public virtual object Clone()
        {
            ActorCluster actorCluster = new ActorCluster();
            actorCluster.Name = this.Name;
            actorCluster.ActorName = this.ActorName;
            actorCluster.Fragments = new List<ClusterFragment>();

            // Each fragment is cloned, so editing the copy's fragments leaves this cluster
            // unchanged. Fragments must be non-null.
            this.Fragments.ForEach(f => actorCluster.Fragments.Add(f.Clone() as ClusterFragment));
            return actorCluster;
        }

        #endregion Methods
    }
}
