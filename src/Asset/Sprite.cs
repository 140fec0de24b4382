using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ralvero.Common.Asset
{
  /// <summary>
  /// The Sprite class is a wrapper for images and all the info related to it.
  /// This class is not capable of Animations.
  /// </summary>
  public class Sprite : CommonObject, ISprite, IDeepCloneable
  {
    /// <summary>
    /// The file path of the image wrapped in this class.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// The color multiplier of the image.
    /// </summary>
    public Color Color { get; set; }

    /// <summary>
    /// The new backing field for the Rotation property.
    /// </summary>
    protected float rotation;

    /// <summary>
    /// The new backing field for the Scale property.
    /// </summary>
    protected float scale;

    /// <summary>
    /// The new backing field for the Position property.
    /// </summary>
    protected Vector2 position;

    /// <summary>
    /// The new backing field for the TextureSourceRect property.
    /// </summary>
    protected Rectangle? textureSourceRectangle;

    /// <summary>
    /// The new backing field for the TextureOrigin property.
    /// </summary>
    protected Vector2 origin;

    /// <summary>
    /// The new backing field for the Texture property.
    /// </summary>
    protected Texture2D image;

    /// <summary>
    /// The new backing field for the ImageArray property.
    /// </summary>
    protected Color[,] imageArray;

    #region Transformation matrices

    /// <summary>
    /// The backing field for the ScaleMatrix property.
    /// </summary>
    private Matrix scaleMatrix;

    /// <summary>
    /// The backing field for the RotationMatrix property.
    /// </summary>
    private Matrix rotationMatrix;

    /// <summary>
    /// The backing field for the PositionMatrix property.
    /// </summary>
    private Matrix positionMatrix;

    /// <summary>
    /// The backing field for the OriginMatrix property.
    /// </summary>
    private Matrix originMatrix;

    /// <summary>
    /// The transformation matrix projecting object space to world space.
    /// </summary>
    protected Matrix translationMatrix;

    /// <summary>
    /// The backing field of the Transform property.
    /// If this is set to false, no recalculation of the transformation matrix will occur.
    /// </summary>
    private bool dirtyMatrix;
    #endregion

    /// <summary>
    /// The rotation value of the sprite.
    /// If set to another value, dirtyMatrix will be raised to signal recalculation of the transformation matrix is necessary.
    /// </summary>
    public float Rotation
    {
      get { return rotation; }
      set
      {
        // The angle is wrapped into the range from -π to π before the matrix is built, so the
        // getter can return a different value than was set.
        rotation = MathHelper.WrapAngle(value);
        rotationMatrix = Matrix.CreateRotationZ(rotation);
        dirtyMatrix = true;
      }
    }

    /// <summary>
    /// The SpriteEffects of the sprite.
    /// </summary>
    public SpriteEffects Effects { get; set; }

    /// <summary>
    /// The scale of the sprite.
    /// </summary>
    public float Scale
    {
      get { return scale; }
      set
      {
        scale = value;
        scaleMatrix = Matrix.CreateScale(scale);
        dirtyMatrix = true;
      }
    }

    /// <summary>
    /// The LayerDepth of the sprite.
    /// </summary>
    public float LayerDepth { get; set; }

    /// <summary>
    /// The position of the sprite.
    /// If set to another value, dirtyMatrix will be raised to signal the recalculation of the transformation matrix is necessary.
    /// </summary>
    public Vector2 Position
    {
      get { return position; }
      set
      {
        position = value;
        positionMatrix = Matrix.CreateTranslation(position.X, position.Y, 0);
        dirtyMatrix = true;
      }
    }

    /// <summary>
    /// This is the region of the texture, which will be rendered. Use this to cut off chunks of the texture or animating using a sprite sheet. Setting this property after the origin will cause the origin to go out of bounds.
    /// </summary>
    public Rectangle? TextureSourceRect
    {
      get { return textureSourceRectangle; }
      set
      {
        // Null is ignored, so once a source rectangle is set it cannot be cleared; until then the
        // getter returns null.
        if (value.HasValue)
        {
          textureSourceRectangle = value;
        }
      }
    }

    /// <summary>
    /// The origin of the sprite texture in texture space. A vector with origin set at 0, 0 would be the upper left corner. If TextureSourceRect is set, the origin will be based off that rectangle.
    /// </summary>
    public Vector2 TextureOrigin
    {
      get
      {
        // The getter also rebuilds the origin matrix and marks the transform as dirty, so even a
        // read forces a recalculation.
        originMatrix = Matrix.CreateTranslation(-origin.X, -origin.Y, 0);
        dirtyMatrix = true;
        return origin;
      }
      set
      {
        origin = value;
        // The origin matrix moves the origin to (0, 0). For example, origin (10, 4) gives a
        // translation of (−10, −4, 0).
        originMatrix = Matrix.CreateTranslation(-origin.X, -origin.Y, 0);
        dirtyMatrix = true;
      }
    }
    
    /// <summary>
    /// The image asset this sprite will represent. This method will precalculate the 2d array version of the image.
    /// </summary>
    protected internal virtual Texture2D Texture
    {
      get { return image; }
      set
      {
        image = value;
        // The pixel array is built from the source rectangle at the time of assignment, so
        // TextureSourceRect must be set before Texture. The reader follows this order.
        imageArray = TextureTo2DArray(image, TextureSourceRect);
      }
    }

    /// <summary>
    /// Gets the precalculated 2d array version of the image.
    /// Performance enhancing when calculating collision between alot of sprites.
    /// </summary>
    [ContentSerializerIgnore]
    public Color[,] ImageArray { get { return imageArray; } }

    /// <summary>
    /// Gets the current OriginMatrix of this sprite.
    /// </summary>
    [ContentSerializerIgnore]
    public Matrix OriginMatrix { get { return originMatrix; } }

    /// <summary>
    /// Gets the current PositionMatrix of this sprite.
    /// </summary>
    [ContentSerializerIgnore]
    public Matrix PositionMatrix { get { return positionMatrix; } }

    /// <summary>
    /// Gets the current RotationMatrix of this sprite.
    /// </summary>
    [ContentSerializerIgnore]
    public Matrix RotationMatrix { get { return rotationMatrix; } }

    /// <summary>
    /// Gets the current ScaleMatrix of this sprite.
    /// </summary>
    [ContentSerializerIgnore]
    public Matrix ScaleMatrix { get { return scaleMatrix; } }

    /// <summary>
    /// Gets the current transform matrix of this sprite.
    /// </summary>
    [ContentSerializerIgnore]
    public Matrix Transform
    {
      get
      {
        if (dirtyMatrix)
        {
          // The transform is only rebuilt when read after a change; the setters only record the
          // individual matrices.
          recalculateTranslationMatrix();
        }
        return translationMatrix;
      }
    }

    /// <summary>
    /// This method will recalculate the transformation matrix.
    /// </summary>
    private void recalculateTranslationMatrix()
    {
      // The order is origin, then rotation, then scale, then translation. Changing the order
      // changes the result, because matrix multiplication is not commutative.
      translationMatrix = OriginMatrix * RotationMatrix * ScaleMatrix * PositionMatrix;
      dirtyMatrix = false;
    }

    /// <summary>
    /// Returns the bounding rectangle of this sprite in world space.
    /// </summary>
    [ContentSerializerIgnore]
    public Rectangle Bounds
    {
      get
      {
        // The rectangle holds the corners of the source rectangle, or of the whole texture when
        // there is none, moved by Transform, so origin, rotation and scale all count.
        Rectangle source = TextureSourceRect ?? Texture.Bounds;
        Vector2[] corners = { Vector2.Zero, new Vector2(source.Width, 0), new Vector2(0, source.Height), new Vector2(source.Width, source.Height) };
        Matrix transform = Transform;
        Vector2.Transform(corners, ref transform, corners);
        Vector2 min = Vector2.Min(Vector2.Min(corners[0], corners[1]), Vector2.Min(corners[2], corners[3]));
        Vector2 max = Vector2.Max(Vector2.Max(corners[0], corners[1]), Vector2.Max(corners[2], corners[3]));
        return new Rectangle((int)Math.Round(min.X), (int)Math.Round(min.Y), (int)Math.Round(max.X - min.X), (int)Math.Round(max.Y - min.Y));
      }
    }

    /// <summary>
    /// Creates a new instance of the Sprite class.
    /// </summary>
    public Sprite()
    {
      // The constructor sets up identity-like matrices, with a scale of 1.
      TextureOrigin = Vector2.Zero;
      rotationMatrix = Matrix.CreateRotationZ(0);
      Scale = 1;
      positionMatrix = Matrix.CreateTranslation(0, 0, 0);
    }

    /// <summary>
    /// Draws the sprite.
    /// </summary>
    /// <param name="context">Contains info releated to draw calls.</param>
    public virtual void Draw(DrawContext context)
    {
      if (Texture != null)
        context.SpriteBatch.Draw(Texture, Position, TextureSourceRect, Color * context.TransitionAlpha, Rotation, TextureOrigin, Scale, Effects, LayerDepth);
    }

    /// <summary>
    /// Clones the sprite and returns a deep cloned object of this sprite.
    /// </summary>
    /// <returns>A reference to an object, which is identical to this one.</returns>
    public virtual object Clone()
    {
      // The texture and pixel array are shared with the clone and not copied, while the matrices
      // and values are copied.
      return new Sprite
      {
        Name = this.Name,
        Path = this.Path,
        Color = this.Color,
        Effects = this.Effects,
        LayerDepth = this.LayerDepth,
        dirtyMatrix = this.dirtyMatrix,
        image = this.image,
        imageArray = this.imageArray,
        origin = this.origin,
        originMatrix = this.originMatrix,
        position = this.position,
        positionMatrix = this.positionMatrix,
        rotation = this.rotation,
        rotationMatrix = this.rotationMatrix,
        scale = this.scale,
        scaleMatrix = this.scaleMatrix,
        textureSourceRectangle = this.textureSourceRectangle,
        translationMatrix = this.translationMatrix
      };
    }
    #region Static methods
    /// <summary>
    /// Returns a well-defined 2d representation of the specified texture.
    /// </summary>
    /// <param name="texture">The texture to process pixel information from.</param>
    /// <returns>A 2d array of colors.</returns>
    public static Color[,] TextureTo2DArray(Texture2D texture)
    {
      // Passes the full texture bounds, which always has a value, so the overload below never
      // calls back into this one.
      return TextureTo2DArray(texture, texture.Bounds);
    }

    /// <summary>
    /// Returns a well-defined 2d representation of the specified texture.
    /// </summary>
    /// <param name="texture">The texture to process pixel information from.</param>
    /// <param name="textureSourceRectangle">The region of the texture to work with. Calling this method with null is identical to parsing the texture object by itself. If this value is set, only the region within the texture's bounds will be processed.</param>
    /// <returns>A 2d array of colors.</returns>
    public static Color[,] TextureTo2DArray(Texture2D texture, Rectangle? textureSourceRectangle)
    {
      if (textureSourceRectangle.HasValue)
      {
        Color[] colors1D = new Color[textureSourceRectangle.Value.Width * textureSourceRectangle.Value.Height];
        // GetData fills the array row by row, so pixel (x, y) is at index x + y·width. A rectangle
        // outside the texture makes GetData throw.
        texture.GetData(0, textureSourceRectangle.Value, colors1D, 0, colors1D.Length);
        Color[,] colors2D = new Color[textureSourceRectangle.Value.Width, textureSourceRectangle.Value.Height];
        for (int x = 0; x < textureSourceRectangle.Value.Width; x++)
          for (int y = 0; y < textureSourceRectangle.Value.Height; y++)
            colors2D[x, y] = colors1D[x + (y * textureSourceRectangle.Value.Width)];
        return colors2D;
      }
      // With a null rectangle this calls the single-argument overload, which passes the full
      // bounds.
      return TextureTo2DArray(texture);
    }

    /// <summary>
    /// Indicates whether two sprites collide or not.
    /// </summary>
    /// <param name="sprite1">A reference to the first sprite to compare.</param>
    /// <param name="sprite2">A reference to the second sprite to compare.</param>
    /// <param name="alpha1">The alpha channel precision of the first sprite. Use this to change the precision of the per-pixel collision.</param>
    /// <param name="alpha2">The alpha channel precision of the second sprite. Use this to change the precision of the per-pixel collision.</param>
    /// <returns>A bool indicating whether the two sprites collide or not.</returns>
    public static bool SpritesCollide(ISprite sprite1, ISprite sprite2, byte alpha1, byte alpha2, out Vector2 position)
    {
      ISprite sprite1Pixel;
      ISprite sprite2Pixel;

      byte alphaThreshold1;
      byte alphaThreshold2;

      // The sprite with fewer pixels goes first so the scan visits fewer pixels, and the alpha
      // thresholds are swapped along with the sprites.
      if (sprite1.ImageArray.Length < sprite2.ImageArray.Length)
      {
        sprite1Pixel = sprite1;
        sprite2Pixel = sprite2;
        alphaThreshold1 = alpha1;
        alphaThreshold2 = alpha2;
      }
      else
      {
        sprite1Pixel = sprite2;
        sprite2Pixel = sprite1;
        alphaThreshold1 = alpha2;
        alphaThreshold2 = alpha1;
      }

      return TexturesCollide(sprite1Pixel.ImageArray, sprite1Pixel.Transform, sprite2Pixel.ImageArray, sprite2Pixel.Transform, alphaThreshold1, alphaThreshold2, out position);
    }

    /// <summary>
    /// Indicates whether two 2d representations of textures collide or not.
    /// </summary>
    /// <param name="image1">The first image to compare.</param>
    /// <param name="matrix1">The transformation matrix of the first image.</param>
    /// <param name="image2">The second image to compare.</param>
    /// <param name="matrix2">The transformation matrix of the second image.</param>
    /// <param name="alphaThreshold1">The alpha channel precision of the first image. Use this to change the precision of the per-pixel collision.</param>
    /// <param name="alphaThreshold2">The alpha channel precision of the second image. Use this to change the precision of the per-pixel collision.</param>
    /// <returns>A bool indicating whether the two images collide or not.</returns>
    private static bool TexturesCollide(Color[,] image1, Matrix matrix1, Color[,] image2, Matrix matrix2, byte alphaThreshold1, byte alphaThreshold2, out Vector2 position)
    {
      // This maps pixel coordinates of image 1 into the pixel space of image 2 through world
      // space.
      Matrix transform = matrix1 * Matrix.Invert(matrix2);

      int width1 = image1.GetLength(0);
      int height1 = image1.GetLength(1);
      int width2 = image2.GetLength(0);
      int height2 = image2.GetLength(1);

      for (int x1 = 0; x1 < width1; x1++)
      {
        for (int y1 = 0; y1 < height1; y1++)
        {
          Vector2 pos1 = new Vector2(x1, y1);
          // Each pixel of image 1 is tested once at its mapped point; under scaling, some pixels
          // of image 2 can be skipped.
          Vector2 pos2 = Vector2.Transform(pos1, transform);

          // Rounding down keeps values between -1 and 0 off index 0.
          int x2 = (int)Math.Floor(pos2.X);
          int y2 = (int)Math.Floor(pos2.Y);
          if (x2 >= 0 && x2 < width2 && y2 >= 0 && y2 < height2)
          {
            // A pixel counts only when its alpha is strictly greater than the threshold, so a
            // threshold of 255 never matches.
            if (image1[x1, y1].A > alphaThreshold1 && image2[x2, y2].A > alphaThreshold2)
            {
              // The reported hit is the world-space position of the first overlapping pixel found
              // in scan order.
              position = Vector2.Transform(pos1, matrix1);
              return true;
            }
          }
        }
      }
      position = Vector2.Zero;
      return false;
    }
    #endregion
  }
}
