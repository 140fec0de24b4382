using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common.Asset
{
	/// <summary>
	/// The AssetContentReader makes it possible to serialize/deserialize objects of type Asset
	/// using the XNA Content Pipeline.
	/// </summary>
	public class AssetContentReader<T> : ContentTypeReader<Asset<T>>
	{
		/// <summary>
		/// Reads an object of type Asset from the incoming binary data.
		/// </summary>
		/// <param name="input">Provides access to the incoming binary data.</param>
		/// <param name="existingInstance">An instance of Asset that's being overwritten (optional).</param>
		/// <returns>The object of type Asset.</returns>
		protected override Asset<T> Read(ContentReader input, Asset<T> existingInstance)
		{
			// The reader fills in an existing instance when one is given, so the object identity
			// is kept across reloads.
			Asset<T> item = existingInstance;
			if (item == null)
			{
				item = new Asset<T>();
			}
			// Name and Path must be read in this order to match how they were written.
			item.Name = input.ReadString();
			item.Path = input.ReadString();
			// An empty name means there is no linked asset, and nothing is loaded; otherwise the
			// asset is loaded from Path and Name joined with the platform's separator.
			if (!String.IsNullOrEmpty(item.Name))
				item.AssetContainer = input.ContentManager.Load<T>(Path.Combine(item.Path, item.Name));

			return item;
		}
	}
}
