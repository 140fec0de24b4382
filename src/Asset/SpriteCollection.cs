using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common.Asset
{
  /// <summary>
  /// The SpriteCollection is a wrapper for a sprite sheet, used to store a variety of sprites.
  /// This class is where any and all sprites come from in the game for easy retrieval.
  /// </summary>
  public class SpriteCollection : CommonObject
  {
    /// <summary>
    /// This holds all the sprites that are wrapped by this class.
    /// </summary>
    [ContentSerializer]
    private List<Asset<Sprite>> sprites { get; set; }

    /// <summary>
    /// Retrieves a sprite from the serialized collection.
    /// </summary>
    /// <param name="sprite">The name of the sprite to return.</param>
    /// <returns>A reference to an object of type Sprite.</returns>
    public Sprite this[String sprite]
    {
      // Looks up by the name of the contained sprite; a missing name gives null.
      get { return sprites.FirstOrDefault(s => s.AssetContainer?.Name == sprite)?.AssetContainer; }
    }
  }
}
