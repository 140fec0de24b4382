using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Ralvero.Common.Camera
{
  /// <summary>
  /// The 2d camera class.
  /// </summary>
  public class Camera2d
  {
    /// <summary>
    /// The backing field for the Zoom property.
    /// </summary>
    private float zoom;

    /// <summary>
    /// The backing field for the Angle property.
    /// </summary>
    private float angle;

    /// <summary>
    /// The backing field for the Position property.
    /// </summary>
    private Vector2 position;

    /// <summary>
    /// The backing field for the Origin property.
    /// </summary>
    private Vector2 origin;

    /// <summary>
    /// The viewport that determines the size of the camera lens.
    /// </summary>
    private readonly Viewport viewport;

    /// <summary>
    /// The backing field for the Limits property.
    /// </summary>
    private Rectangle? limits;

    /// <summary>
    /// The previously used parallax of the camera.
    /// </summary>
    private Vector2 previousParallax;

    /// <summary>
    /// The view matrix of the camera.
    /// </summary>
    private Matrix viewMatrix;

    /// <summary>
    /// This bool is used internally for recalculating the view matrix of the camera.
    /// </summary>
    private bool cameraChanged;

    /// <summary>
    /// Gets or sets the zoom of the camera.
    /// </summary>
    public float Zoom
    {
      get { return zoom; }
      set
      {
        zoom = value;
        cameraChanged = true;
      }
    }

    /// <summary>
    /// Gets or sets the angle of the camera.
    /// </summary>
    public float Angle
    {
      get { return angle; }
      set
      {
        angle = value;
        cameraChanged = true;
      }
    }

    /// <summary>
    /// Gets or sets the position of the camera.
    /// </summary>
    public Vector2 Position
    {
      get { return position; }
      set
      {
        position = value;
        cameraChanged = true;
        // Clamping happens only at zoom 1 with no rotation, because the bounds used here assume an
        // unscaled, unrotated view.
        if (Limits != null && Zoom == 1 && Angle == 0)
        {
          // The range ends one viewport before the far edge, so the view stays inside the limits.
          // For example, limits X=0, Width=2000 and viewport 800 give a range from 0 to 1200.
          position.X = MathHelper.Clamp(position.X, Limits.Value.X, Limits.Value.X + Limits.Value.Width - viewport.Width);
          position.Y = MathHelper.Clamp(position.Y, Limits.Value.Y, Limits.Value.Y + Limits.Value.Height - viewport.Height);
        }
      }
    }

    /// <summary>
    /// Gets or sets the origin of the camera.
    /// </summary>
    public Vector2 Origin
    {
      get { return origin; }
      set
      {
        origin = value;
        cameraChanged = true;
      }
    }

    /// <summary>
    /// This property gets the current bounds of the camera.
    /// </summary>
    public Rectangle Bounds
    {
      get { return new Rectangle((int)Position.X, (int)Position.Y, viewport.Width, viewport.Height); }
    }

    /// <summary>
    /// This property gets or sets the limits of the camera.
    /// </summary>
    public Rectangle? Limits
    {
      get { return limits; }
      set
      {
        if (value.HasValue)
        {
          // Limits are widened to at least the viewport size, so the clamp range above is never
          // inverted.
          limits = new Rectangle()
          {
            X = value.Value.X,
            Y = value.Value.Y,
            Width = Math.Max(viewport.Width, value.Value.Width),
            Height = Math.Max(viewport.Height, value.Value.Height)
          };
          // Setting Position again applies the new limits to the current position right away.
          Position = position;
        }
        else
        {
          limits = null;
        }
      }
    }

    /// <summary>
    /// Creates a new instance of the Camera2d.
    /// </summary>
    /// <param name="viewport">Indicates the size of the camera lens.</param>
    public Camera2d(Viewport viewport)
    {
      Zoom = 1;
      Angle = 0;
      // This runs before the viewport is assigned, but Limits is still null at this point, so the
      // viewport is not yet used.
      Position = Vector2.Zero;
      this.viewport = viewport;
      previousParallax = Vector2.Zero;
      Origin = new Vector2(this.viewport.Width / 2f, this.viewport.Height / 2f);
    }

    /// <summary>
    /// This method calculates the view matrix of the camera.
    /// </summary>
    /// <param name="parallax">Property for indicating paralax to the view matrix.</param>
    /// <returns>A calculated viewmatrix based on the paralax (1f, 1f) default.</returns>
    public Matrix GetViewMatrix(Vector2 parallax)
    {
      // Parallax scales only the camera position. For example, a parallax of (0.5, 0.5) makes a
      // layer scroll at half speed, while rotation and zoom happen around Origin.
      viewMatrix = Matrix.CreateTranslation(new Vector3(-Position * parallax, 0f)) *
          Matrix.CreateTranslation(new Vector3(-Origin, 0f)) *
          Matrix.CreateRotationZ(Angle) *
          Matrix.CreateScale(Zoom, Zoom, 1) *
          Matrix.CreateTranslation(new Vector3(Origin, 0f));
      return viewMatrix;
    }

    /// <summary>
    /// Moves the camera to look at a set position.
    /// </summary>
    /// <param name="position">The position to look at.</param>
    public void LookAt(Vector2 position)
    {
      // This centres the view on the point, but the setter may clamp the result to the limits.
      this.Position = position - new Vector2(viewport.Width / 2f, viewport.Height / 2f);
    }

    /// <summary>
    /// This method transforms a given world position to be on the screen in screen space.
    /// </summary>
    /// <param name="worldPosition">A world position to transform.</param>
    /// <param name="parallax">Property for indicating paralax to the view matrix.</param>
    /// <returns>The transformed position.</returns>
    public Vector2 WorldToScreen(Vector2 worldPosition, Vector2 parallax)
    {
      return Vector2.Transform(worldPosition, GetViewMatrix(parallax));
    }

    /// <summary>
    /// This method transforms a given screen position to a world position.
    /// </summary>
    /// <param name="screenPosition">A screen position to transform.</param>
    /// <param name="parallax">Property for indicating paralax to the view matrix.</param>
    /// <returns>The transformed position.</returns>
    public Vector2 ScreenToWorld(Vector2 screenPosition, Vector2 parallax)
    {
      // This inverts the same parallax matrix, so passing the same parallax to both methods makes
      // them reverse each other.
      return Vector2.Transform(screenPosition, Matrix.Invert(GetViewMatrix(parallax)));
    }
  }
}
