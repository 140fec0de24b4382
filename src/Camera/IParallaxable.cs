namespace Ralvero.Common.Camera
{
	/// <summary>
	/// Drawn and updated through contexts. The renderer places it by ParallaxLayer.
	/// </summary>
	public interface IParallaxable : IContextDrawable, IContextUpdatable
	{
		/// <summary>
		/// An actor's parallax layer
		/// will inform the renderer where the actor should be added.
		/// </summary>
		ParallaxLayer ParallaxLayer { get; set; }
	}
}
