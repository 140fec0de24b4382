using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace Ralvero.Common.Asset
{
  /// <summary>
  /// The SoundReader makes it possible to serialize/deserialize objects of type Sound
  /// using the XNA Content Pipeline.
  /// </summary>
  public class SoundReader : ContentTypeReader<Sound>
  {
    /// <summary>
    /// Reads an object of type Sound from the incoming binary data.
    /// </summary>
    /// <param name="input">Provides access to the incoming binary data.</param>
    /// <param name="existingInstance">An instance of Sound that's being overwritten (optional).</param>
    /// <returns>The object of type Sound.</returns>
    protected override Sound Read(ContentReader input, Sound existingInstance)
    {
      // The fields must be read in the order they were written: name, path, pan, pitch, volume,
      // distance.
      Sound item = existingInstance;
      if (item == null)
      {
        item = new Sound();
      }
      item.Name = input.ReadString();
      item.Path = input.ReadString();
      item.Pan = input.ReadSingle();
      item.Pitch = input.ReadSingle();
      item.Volume = input.ReadSingle();
      item.Distance = input.ReadInt32();
      // With an empty path no clip is loaded, so every Play call does nothing.
      if (!String.IsNullOrEmpty(item.Path))
        item.SoundClip = input.ContentManager.Load<SoundEffect>(Path.Combine(item.Path, item.Name));

      return item;
    }
  }
}
