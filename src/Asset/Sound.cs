using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Ralvero.Common.Asset
{
	/// <summary>
	/// The Sound class is a wrapper for sounds effects and all the info related to it.
	/// </summary>
	public class Sound : CommonObject, IDeepCloneable
	{
		/// <summary>
		/// This holds the most recently created instance only, so IsPlaying and Stop act on the
		/// last playback and not on earlier overlapping ones.
		/// </summary>
		private SoundEffectInstance soundInstance;

		/// <summary>
		/// The sound object that is played back.
		/// </summary>
		protected internal SoundEffect SoundClip { get; set; }

		/// <summary>
		/// The file path of the sound effect.
		/// </summary>
		public String Path { get; set; }

		/// <summary>
		/// The loudness of the sound.
		/// </summary>
		public Single Volume { get; set; }

		/// <summary>
		/// The pitch of the sound.
		/// </summary>
		public Single Pitch { get; set; }

		/// <summary>
		/// Gets a bool that determines whether the sound is currently playing.
		/// </summary>
		public bool IsPlaying { get { return soundInstance != null && soundInstance.State == SoundState.Playing; } }

		/// <summary>
		/// Determines the usage of the camera bounds.
		/// </summary>
		public int Distance { get; set; }

		/// <summary>
		/// The panning of the sound between the left and right speaker.
		/// </summary>
		public Single Pan { get; set; }

		/// <summary>
		/// Creates a new instance of the Sound class
		/// </summary>
		public Sound()
		{
			Volume = 1F;
			Pitch = 0F;
			Pan = 0F;
		}

		/// <summary>
		/// Plays the sound.
		/// This method is used in the voice part of the sound engine, which does not differentiate based on volume.
		/// </summary>
		/// <param name="context">The SessionContext to retrieve the current session environment.</param>
		[Obsolete]
		public void Play(SessionContext context)
		{
			if (SoundClip != null)
			{
				SoundClip.Play(context.MasterVolumeLevel, 0, 0);
			}
		}

		public void Play()
		{
			Play(1F);
		}

		/// <summary>
		/// Plays the sound effect with a value that determines the usage of the camera bounds.
		/// </summary>
		/// <param name="loudness">The multiplier of the resulting loudness.</param>
		private void Play(Single loudness)
		{
			if (SoundClip != null)
			{
				// A new instance is made for each play, so repeated plays overlap instead of
				// restarting one another.
				soundInstance = SoundClip.CreateInstance();
				soundInstance.Pan = Pan;
				soundInstance.Pitch = Pitch;
				// The final volume is the product of three factors, e.g. 0.8 × 0.5 × 0.5 = 0.2.
				soundInstance.Volume = Volume * SessionContext.MasterLevelVolume * loudness;
				soundInstance.Play();
			}
		}

		/// <summary>
		/// Distance selects the mode: a positive value fades with distance, 0 plays at full volume
		/// only when the point is inside the camera bounds, and -1 always plays at full volume.
		/// </summary>
		public void Play(Vector2 position, UpdateContext context)
		{
			if (SoundClip != null)
			{
				// Any other negative Distance leaves the result at 0, so the sound plays silently.
				Single result = 0F;
				if (Distance > 0)
				{
					// Uses half of the larger limit side. Camera.Limits must be set here, because
					// .Value throws when it is null.
					Single cameraDistance = context.Camera.Limits.Value.Width <= context.Camera.Limits.Value.Height ? context.Camera.Limits.Value.Height / 2 : context.Camera.Limits.Value.Width / 2;
					Vector2 distanceVector = context.Camera.Position - position;
					// The formula is (D² − c² − d²) / D². For example, D=1000, c=400 and d=300
					// give (1e6 − 160000 − 90000) / 1e6 = 0.75; far enough away, it stays at 0.
					result = Math.Max(0F, ((Distance * Distance) - (cameraDistance * cameraDistance) - (distanceVector.LengthSquared())) / (Distance * Distance));
				}
				else if (Distance == 0)
				{
					Point positionPoint = new Point((int)position.X, (int)position.Y);
					if (context.Camera.Bounds.Contains(positionPoint))
					{
						result = 1F;
					}
					else
					{
						result = 0F;
					}
				}
				else if (Distance == -1)
				{
					result = 1F;
				}

				Play(result);
			}
		}

		/// <summary>
		/// Stops the sound effect.
		/// </summary>
		public void Stop()
		{
			if (soundInstance != null && soundInstance.State == SoundState.Playing)
			{
				soundInstance.Stop();
			}
		}

		/// <summary>
		/// Deep clones the current Sound object.
		/// </summary>
		/// <returns>A deep cloned object of type Sound.</returns>
		public virtual object Clone()
		{
			// SoundClip is shared and not copied, and the playing instance is not carried over.
			return new Sound()
			{
				Name = this.Name,
				Path = this.Path,
				Pan = this.Pan,
				Pitch = this.Pitch,
				Volume = this.Volume,
				Distance = this.Distance,
				SoundClip = this.SoundClip
			};
		}
	}
}
