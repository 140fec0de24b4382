using System;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common.Asset
{
	/// <summary>
	/// This is the Asset base class, which provides asset containment and retrieval.
	/// </summary>
	/// <typeparam name="T">The type of asset to contain.</typeparam>
	public class Asset<T> : CommonObject, IDeepCloneable
	{
		/// <summary>
		/// The path to where the asset resides.
		/// </summary>
		public String Path { get; set; }

		/// <summary>
		/// The contained asset.
		/// </summary>
		[ContentSerializerIgnore]
		public T AssetContainer { get; set; }

		/// <summary>
		/// Creates a new instance of the Asset class.
		/// </summary>
		public Asset()
		{ }

		/// <summary>
		/// Deep clone this Asset object.
		/// </summary>
		/// <returns>A cloned Asset object.</returns>
		public virtual object Clone()
		{
			Asset<T> item = new Asset<T>();
			item.Name = this.Name;
			item.Path = this.Path;
			// A non-null container that does not implement IDeepCloneable fails at the Clone call.
			if (this.AssetContainer != null)
			{
				item.AssetContainer = (T)(this.AssetContainer as IDeepCloneable).Clone();
			}
			return item;
		}
	}
}
