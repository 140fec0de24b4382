/*
 * Holds a set of sounds and plays them either directly or through a single queued slot. QueSound
 * or QueRandomSound picks a sound into queuedSound, and either Play overload later plays it, with
 * or without a position and update context. Play(string) and PlayRandom play a sound straight away
 * and leave the queue untouched. Random picks use SessionContext.RandomObject. SoundBankReader
 * reads a name and a list of paths, and stores the result of Clone on each sound loaded from those
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common.Asset
{
    public class SoundBank : CommonObject, IDeepCloneable
    {
        /// <summary>
        /// Set only by QueSound and QueRandomSound and never cleared by Play, so calling Play again
        /// replays the same sound.
        /// </summary>
        private Sound queuedSound;
        public List<string> Paths { get; set; }
        public List<Sound> Sounds { get; protected internal set; }

        public SoundBank()
        {
            Sounds = new List<Sound>();
        }

        private Sound GetRandomSound()
        {
            // An empty bank has no sound to pick and gives null.
            return Sounds.Count > 0 ? Sounds[SessionContext.RandomObject.Next(Sounds.Count)] : null;
        }

        /// <summary>
        /// Names are compared with ==, so the match is exact and case-sensitive. A null or empty
        /// name returns false at once.
        /// </summary>
        public bool QueSound(string name)
        {
            if (!String.IsNullOrEmpty(name))
            {
                // DefaultIfEmpty yields a single null for an empty bank, which the x != null test
                // skips. So an empty bank or an unmatched name gives null, and the previously
                // queued sound is kept.
                var sound = Sounds.DefaultIfEmpty(null).FirstOrDefault(x => x != null && x.Name == name);

                if (sound != null)
                {
                    queuedSound = sound;
                    return true;
                }
            }

            return false;
        }

        public bool QueRandomSound()
        {
            // An empty bank returns false and keeps whatever sound was queued before.
            if (Sounds != null && Sounds.Count > 0)
            {
                queuedSound = GetRandomSound();
                return true;
            }

            return false;
        }
      
        public void Play()
        {
            if (queuedSound != null)
            {
                queuedSound.Play();
            }
        }

        public void Play(Vector2 position, UpdateContext context)
        {
            if (queuedSound != null)
            {
                queuedSound.Play(position, context);
            }
        }

        public void Play(string name)
        {
            var sound = Sounds.DefaultIfEmpty(null).FirstOrDefault(x => x != null && x.Name == name);

            if (sound != null)
            {
                sound.Play();
            }
        }

        public void PlayRandom()
        {
            var sound = GetRandomSound();

            if (sound != null)
            {
                sound.Play();
            }
        }

        /// <summary>
        /// Every entry in Sounds is a fresh clone, and the copy's queued sound is its own clone of
        /// the queued entry. Paths is not copied.
        /// </summary>
        public virtual object Clone()
        {
            var bank = new SoundBank();

            bank.Name = this.Name;
            bank.Sounds = new List<Sound>();

            foreach (var sound in Sounds)
            {
                bank.Sounds.Add(sound.Clone() as Sound);
            }
            // IndexOf finds where the queued entry sits in this bank, and the same index in the
            // new list picks its clone, because the clones were added in the same order.
            bank.queuedSound = this.queuedSound == null ? null : bank.Sounds[Sounds.IndexOf(this.queuedSound)];
            return bank;
        }

    }

    public class SoundBankReader : ContentTypeReader<SoundBank>
    {

        /// <summary>
        /// Appends to the Sounds of an existing instance rather than replacing them. The name is
        /// read before the paths, matching the stored order.
        /// </summary>
        protected override SoundBank Read(ContentReader input, SoundBank existingInstance)
        {
            var bank = existingInstance;

            if (bank == null)
            {
                bank = new SoundBank();
            }
            bank.Name = input.ReadString();
            bank.Paths = input.ReadRawObject<List<string>>();

            foreach (var path in bank.Paths)
            {
                bank.Sounds.Add(input.ContentManager.Load<Sound>(path).Clone() as Sound);
            }

            return bank;
        }

    }
}
