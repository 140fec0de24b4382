/*
 * Describes one kind of piece an ActorCluster spawns: which animation and sound to queue, how many
 * actors to spawn, and how long each waits before showing. The ranges are fed to Random.Next,
 * whose upper bound is exclusive.
 */
using Ralvero.Common.Asset;
using Microsoft.Xna.Framework;

namespace Ralvero.Common
{
    public class ClusterFragment : IDeepCloneable
    {
        #region Members
        public string AnimationName { get; set; }
        public string SoundName { get; set; }
        /// <summary>
        /// Together with MaxAnimations this gives a count range with an exclusive maximum, so 1 and
        /// 3 spawn 1 or 2 actors.
        /// </summary>
        public int MinAnimations { get; set; }
        public int MaxAnimations { get; set; }
        /// <summary>
        /// A range in milliseconds, copied into each spawned actor's MillisecondsBeforeActivation.
        /// </summary>
        public int MinStartTime { get; set; }
        public int MaxStartTime { get; set; }
        #endregion Members

        #region Constructors
        public ClusterFragment()
        {
        }

        /// <summary>
        /// Start times default to 0 (no delay) and SoundName stays null.
        /// </summary>
        public ClusterFragment(string animationName, int minAnimations, int maxAnimations)
            : this()
        {
            this.AnimationName = animationName;
            this.MinAnimations = minAnimations;
            this.MaxAnimations = maxAnimations;
            this.MinStartTime = 0;
            this.MaxStartTime = 0;
        }

        public ClusterFragment(string animationName, string soundName, int minAnimations, int maxAnimations)
            : this(animationName, minAnimations, maxAnimations)
        {
            this.SoundName = soundName;
        }

        /// <summary>
        /// Builds on the shorter constructors and then overrides the zero start times.
        /// </summary>
        public ClusterFragment(string animationName, string soundName, int minAnimations, int maxAnimations, int minStartTime, int maxStartTime)
            : this(animationName, soundName, minAnimations, maxAnimations)
        {
            this.MinStartTime = minStartTime;
            this.MaxStartTime = maxStartTime;
        }

        #endregion Constructors

        #region Methods
        public virtual object Clone()
        {
            // Every member is a string or an int, so this copy shares nothing mutable with the
            // original.
            return new ClusterFragment
            {
               AnimationName    = this.AnimationName,
               SoundName        = this.SoundName,
               MinAnimations    = this.MinAnimations,
               MaxAnimations    = this.MaxAnimations,
               MinStartTime     = this.MinStartTime,
               MaxStartTime     = this.MaxStartTime
            };
        }
        #endregion Methods
    }
}
