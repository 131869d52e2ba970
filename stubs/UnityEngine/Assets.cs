// Stand-in for Unity's assets and services: textures (a real PNG encoder, but no renderer behind
// ReadPixels), Material, Renderer, Resources (files under the output's Resources folder), WWW (no
// network: a blank texture on a later frame), WWWForm, PlayerPrefs (a JSON file named by the
// environment variable PLAYERPREFS_FILE) and audio (a device: it prints what starts and stops).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 }

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// The format and mipmap arguments are ignored in this stub, whereas Unity keeps them on
		/// the texture.
		/// </summary>
		public Texture2D (int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipmap = false)
		{
			this.width = width;
			this.height = height;
		}

		// Nothing is rendered here, so the pixels stay black. As in Unity, the screen can be read only
		// once the frame is drawn (after a WaitForEndOfFrame).
		public void ReadPixels (Rect source, int x, int y)
		{
			if (!Host.drawing) Console.WriteLine ("Error: ReadPixels was called before the frame was drawn");
		}
		/// <summary>
		/// Does nothing here, whereas Unity's Apply uploads pixel changes to the graphics card.
		/// </summary>
		public void Apply () { }

		public byte[] EncodeToPNG ()
		{
			MemoryStream png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			MemoryStream header = new MemoryStream ();
			header.Write (BigEndian (width));
			header.Write (BigEndian (height));
			header.Write (new byte[] { 8, 2, 0, 0, 0 });
			Chunk (png, "IHDR", header.ToArray ());
			MemoryStream packed = new MemoryStream ();
			using (ZLibStream z = new ZLibStream (packed, CompressionLevel.Optimal, true)) {
				// All pixel bytes are zero whatever was drawn: each row is a filter byte plus
				// three bytes per pixel, so a 2 by 2 texture packs 14 zero bytes, whereas Unity
				// encodes the texture's own pixels.
				z.Write (new byte[(width * 3 + 1) * height]);
			}
			Chunk (png, "IDAT", packed.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		static byte[] BigEndian (int value)
		{
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		static void Chunk (Stream png, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes (type).CopyTo (body, 0);
			data.CopyTo (body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			png.Write (BigEndian (data.Length));
			png.Write (body);
			png.Write (BigEndian ((int)~crc));
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = new Color (1, 1, 1);
	}

	public class Renderer : Component
	{
		public Material material = new Material ();
	}

	public static class Resources
	{
		public static Object Load (string path)
		{
			string folder = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (path));
			if (!Directory.Exists (folder) || Directory.GetFiles (folder, Path.GetFileName (path) + ".*").Length == 0) return null;
			// Any file found comes back as an empty 0 by 0 Texture2D named by its path, whatever
			// its kind, whereas Unity returns the asset in its own type.
			return new Texture2D (0, 0) { name = path };
		}

		public static void UnloadUnusedAssets () { }
	}

	public class WWW
	{
		int frame;
		public string url;

		public WWW (string url)
		{
			this.url = url;
			frame = Time.frameCount;
		}

		public bool isDone { get { return Time.frameCount > frame; } }
		public Texture2D texture { get { return new Texture2D (8, 8) { name = url }; } }
	}

	public class WWWForm
	{
		public Dictionary<string, object> fields = new Dictionary<string, object> ();
		public void AddField (string field, string value) { fields [field] = value; }
		public void AddBinaryData (string field, byte[] contents, string fileName) { fields [field] = contents; }
	}

	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values ()
		{
			string named = Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "playerprefs.json";
			if (named != file) {
				file = named;
				values = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : new Dictionary<string, string> ();
			}
			return values;
		}

		static string Get (string key) { string value; return Values ().TryGetValue (key, out value) ? value : null; }

		static void Set (string key, string value)
		{
			Values () [key] = value;
			// Each change is written to the file at once, whereas Unity keeps changes in memory
			// until Save or quit.
			Save ();
		}

		public static int GetInt (string key, int defaultValue = 0) { string v = Get (key); return v == null ? defaultValue : int.Parse (v); }
		public static string GetString (string key, string defaultValue = "") { return Get (key) ?? defaultValue; }
		public static void SetInt (string key, int value) { Set (key, value.ToString ()); }
		public static void SetString (string key, string value) { Set (key, value); }
		public static bool HasKey (string key) { return Get (key) != null; }

		public static void DeleteKey (string key)
		{
			Values ().Remove (key);
			Save ();
		}

		public static void Save () { File.WriteAllText (file, JsonSerializer.Serialize (Values ())); }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, isPlaying;

		public void Play ()
		{
			isPlaying = true;
			Debug.Log ("[audio] play " + clip.name + (loop ? " (loop, volume " + volume + ")" : ""));
		}

		public void Stop ()
		{
			if (isPlaying) Debug.Log ("[audio] stop " + clip.name);
			isPlaying = false;
		}

		public void PlayOneShot (AudioClip sound) { Debug.Log ("[audio] play " + sound.name); }
	}
}
