using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.Asset
{
  /// <summary>
  /// The SpriteReader makes it possible to serialize/deserialize objects of type Sprite
  /// using the XNA Content Pipeline.
  /// </summary>
  public class SpriteReader : ContentTypeReader<Sprite>
  {
    /// <summary>
    /// Reads an object of type Sprite from the incoming binary data.
    /// </summary>
    /// <param name="input">Provides access to the incoming binary data.</param>
    /// <param name="existingInstance">An instance of Sprite that's being overwritten (optional).</param>
    /// <returns>The object of type Sprite.</returns>
    protected override Sprite Read(ContentReader input, Sprite existingInstance)
    {
      Sprite item = existingInstance;
      if (item == null)
      {
        item = new Sprite();
      }
      item.Name = input.ReadString();
      item.Path = input.ReadString();
      item.Color = input.ReadObject<Color>();
      item.Position = input.ReadVector2();
      // The source rectangle must be read before the texture is assigned, because the pixel array
      // is built from it at that moment.
      item.TextureSourceRect = input.ReadObject<Rectangle?>();
      item.TextureOrigin = input.ReadVector2();
      item.Scale = input.ReadSingle();
      item.Rotation = input.ReadSingle();
      item.Effects = input.ReadObject<SpriteEffects>();
      item.LayerDepth = input.ReadSingle();
      // Unlike the other readers, this always loads from Path alone, without appending Name, and
      // even when Path is empty.
      item.Texture = input.ContentManager.Load<Texture2D>(item.Path);

      return item;
    }
  }
}
