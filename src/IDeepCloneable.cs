namespace Ralvero.Common
{
	/// <summary>
	/// Returns object, so callers must cast. The copy shares no children with the source.
	/// </summary>
	public interface IDeepCloneable
	{
		/// <summary>
		/// This method is meant to deep clone an object
		/// and all children therein.
		/// </summary>
		/// <returns>A deep clone of the object.</returns>
		object Clone();
	}
}
