/*
 * Writes XNB content files for the tests to load by the same asset names. Write frames a body in
 * the XNB container, and the other methods write bodies for textures, sprites, animations,
 * animation sets and sounds. Type readers are listed by name. Inside a body, each object read
 * through ReadObject comes after a 7-bit reader index, where 0 means null and n means the n-th
 * listed reader counting from 1.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Ralvero.Common.Tests
{
	/// <summary>
	/// Writes the XNB files the tests load, into the Content folder beside the tests, in the order
	/// each reader reads its fields.
	/// </summary>
	public static class Xnb
	{
		/// <summary>
		/// Namespace prefix of MonoGame's built-in readers; Framework closes a generic argument
		/// that names a MonoGame type.
		/// </summary>
		const string Content = "Microsoft.Xna.Framework.Content.";
		const string Framework = ", MonoGame.Framework]]";
		public const string StringList = Content + "ListReader`1[[System.String, System.Private.CoreLib]]";
		public const string String = Content + "StringReader";
		/// <summary>
		/// Sprite bodies refer to these by indices 1 to 4, in order: sprite, Color, nullable
		/// Rectangle, Rectangle.
		/// </summary>
		static readonly string[] SpriteReaders = { Name<Asset.SpriteReader>(), Content + "ColorReader",
			Content + "NullableReader`1[[Microsoft.Xna.Framework.Rectangle" + Framework, Content + "RectangleReader" };

		public static string Name<T>() => typeof(T).AssemblyQualifiedName;

		/// <summary>
		/// Header, type readers, no shared resources, then the primary object read by the first
		/// reader.
		/// </summary>
		public static void Write(string asset, string[] readers, Action<BinaryWriter> body)
		{
			var data = new MemoryStream();
			var writer = new BinaryWriter(data);
			// Each reader entry is its type name followed by an int version of 0.
			writer.Write7BitEncodedInt(readers.Length);
			foreach (string reader in readers)
			{
				writer.Write(reader);
				writer.Write(0);
			}
			// No shared resources follow, then reader index 1 marks the primary object as read by
			// the first listed reader.
			writer.Write7BitEncodedInt(0);
			writer.Write7BitEncodedInt(1);
			body(writer);

			string file = Path.Combine(AppContext.BaseDirectory, "Content", asset + ".xnb");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using var output = new BinaryWriter(File.Create(file));
			// The header is 10 bytes: "XNB", the platform letter, format version 5, flags 0 for no
			// compression, and the total file size as an int.
			output.Write("XNBd"u8);
			output.Write((byte)5);
			output.Write((byte)0);
			output.Write(10 + (int)data.Length);
			output.Write(data.ToArray());
		}

		public static void Texture(string asset, int width, int height, Func<int, int, Color> pixel)
		{
			Write(asset, new[] { Content + "Texture2DReader" }, w =>
			{
				// Surface format 0, width, height and one mip level, then that level's byte count
				// at 4 bytes a pixel, written row by row as packed colours.
				w.Write(0);
				w.Write(width);
				w.Write(height);
				w.Write(1);
				w.Write(width * height * 4);
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
						w.Write(pixel(x, y).PackedValue);
			});
		}

		public static void Texture(string asset, int width, int height, Color color) => Texture(asset, width, height, (x, y) => color);

		public static void Sprite(string asset, string texture, Rectangle? source = null, Vector2 origin = default, Vector2 position = default)
		{
			Write(asset, SpriteReaders, w =>
			{
				w.Write(Path.GetFileName(asset));
				w.Write(texture);
				// Index 2 picks ColorReader for the tint.
				w.Write7BitEncodedInt(2);
				w.Write(Color.White.PackedValue);
				w.Write(position.X);
				w.Write(position.Y);
				// Index 3 picks the nullable Rectangle reader, which reads a has-value flag and
				// then four ints; index 0 writes null when no source is given.
				w.Write7BitEncodedInt(source.HasValue ? 3 : 0);
				if (source is Rectangle r)
				{
					w.Write(true);
					foreach (int v in new[] { r.X, r.Y, r.Width, r.Height }) w.Write(v);
				}
				w.Write(origin.X);
				w.Write(origin.Y);
				w.Write(1f);
				w.Write(0f);
				// Index 0 writes a null object.
				w.Write7BitEncodedInt(0);
				w.Write(0f);
			});
		}

		/// <summary>
		/// A name, then a list of paths read raw.
		/// </summary>
		public static void Named(string asset, string reader, string name, string[] paths, Action<BinaryWriter> rest = null)
		{
			Write(asset, new[] { reader, StringList, String }, w =>
			{
				w.Write(name);
				// The path count, then each path as index 3, the StringReader, followed by its
				// string.
				w.Write(paths.Length);
				foreach (string path in paths)
				{
					w.Write7BitEncodedInt(3);
					w.Write(path);
				}
				// rest appends reader-specific fields after the list; Animation writes its loop
				// flag and frame count there.
				rest?.Invoke(w);
			});
		}

		public static void Animation(string asset, bool loop, int timesToDrawFrames, params string[] frames) =>
			Named(asset, Name<Asset.AnimationReader>(), Path.GetFileName(asset), frames, w => { w.Write(loop); w.Write(timesToDrawFrames); });

		/// <summary>
		/// A set of one-frame animations read by the reflective reader: "Default" loops the red
		/// left half of Textures/halves, every other plays the blue right half once.
		/// </summary>
		public static void AnimationSet(string asset, params string[] animations)
		{
			// Writes the texture and the two half sprites that the animations point at.
			Texture("Textures/halves", 8, 8, (x, y) => x < 4 ? Color.Red : Color.Blue);
			Sprite("Sprites/left", "Textures/halves", new Rectangle(0, 0, 4, 8));
			Sprite("Sprites/right", "Textures/halves", new Rectangle(4, 0, 4, 8));
			string list = Content + "ListReader`1[[" + Name<Asset.Animation>() + "]]";
			Write(asset, new[] { Content + "ReflectiveReader`1[[" + Name<Asset.AnimationSet>() + "]]", list, Name<Asset.AnimationReader>(), StringList, String }, w =>
			{
				// Index 2 picks the animation list. Each element is index 3 (AnimationReader) with
				// a name and a path count of 1. Index 5 (StringReader) comes before the sprite
				// path, then the loop flag and a times-to-draw of 0.
				w.Write7BitEncodedInt(2);
				w.Write(animations.Length);
				foreach (string name in animations)
				{
					w.Write7BitEncodedInt(3);
					w.Write(name);
					w.Write(1);
					w.Write7BitEncodedInt(5);
					w.Write(name == "Default" ? "Sprites/left" : "Sprites/right");
					w.Write(name == "Default");
					w.Write(0);
				}
			});
		}

		/// <summary>
		/// A Sound and the SoundEffect it plays, at Audio/{name}: 1 s of 16 bit mono PCM.
		/// </summary>
		public static void Sound(string asset, string name, float volume = 1f, int distance = -1)
		{
			Write(asset, new[] { Name<Asset.SoundReader>() }, w =>
			{
				w.Write(name);
				w.Write("Audio");
				w.Write(0f);
				w.Write(0f);
				w.Write(volume);
				w.Write(distance);
			});
			// An 18-byte WAVEFORMATEX: PCM, mono, 22050 Hz, 44100 bytes a second, 2-byte blocks of
			// 16 bits and no extra bytes. Then come 44100 data bytes, which is 1 s, followed by
			// loop start 0, a loop length of 22050 samples and a 1000 ms duration.
			Write("Audio/" + name, new[] { Content + "SoundEffectReader" }, w =>
			{
				w.Write(18);
				foreach (short v in new short[] { 1, 1 }) w.Write(v);
				w.Write(22050);
				w.Write(44100);
				foreach (short v in new short[] { 2, 16, 0 }) w.Write(v);
				w.Write(44100);
				w.Write(Enumerable.Range(0, 44100).Select(i => (byte)(i % 64)).ToArray());
				w.Write(0);
				w.Write(22050);
				w.Write(1000);
			});
		}
	}
}
