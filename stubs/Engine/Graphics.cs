// Stand-in for the Unity engine (UnityEngine): vectors, colours, textures (PNG size read, pixels written as PNG), sprites, animation, audio.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f);
	}

	public class Texture2D : Object
	{
		Color[] px;
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		// Pixels are kept, row 0 at the bottom as in Unity.
		Color[] P => px ??= new Color[width * height];
		public Color[] GetPixels() => (Color[])P.Clone();
		public void SetPixels(Color[] colors) => px = (Color[])colors.Clone();
		// The "screen" is blank: the read area becomes opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height && destY + j < height; j++)
				for (int i = 0; i < (int)source.width && destX + i < width; i++) P[(destY + j) * width + destX + i] = new Color(0, 0, 0);
		}
		/// <summary>
		/// Does nothing here, since pixels are read straight from the array; Unity uploads them to
		/// the GPU.
		/// </summary>
		public void Apply() { }

		// Reads only a PNG's size; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			// Unity's LoadImage also accepts JPG data and fills the texture with the decoded
			// image.
			if (data.Length < 24 || data[0] != 0x89 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			px = null;
			return true;
		}

		// An RGBA PNG of the pixels, top row first.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = P[y * width + x];
					foreach (float v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(v) * 255));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(td, 0);
			data.CopyTo(td, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in td)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			var be = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(be, data.Length);
			s.Write(be);
			s.Write(td);
			BinaryPrimitives.WriteUInt32BigEndian(be, ~crc);
			s.Write(be);
		}
	}
	public enum TextureFormat { RGB24 = 3 }

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// rect and pivot are dropped here, while Unity's sprite takes its area and pivot from
		/// them.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	// Keeps the triggers set; no state machine runs.
	public class Animator : Behaviour
	{
		readonly HashSet<string> triggers = new HashSet<string>();
		readonly Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();

		public void SetTrigger(string name) => triggers.Add(name);
		public void ResetTrigger(string name) => triggers.Remove(name);
		/// <summary>Stand-in extra: whether the trigger is set.</summary>
		public bool HasTrigger(string name) => triggers.Contains(name);
		/// <summary>
		/// Ignored here, while Unity stores the bool parameter on the animator.
		/// </summary>
		public void SetBool(string name, bool value) { }

		public void Play(string stateName)
		{
			if (behaviours.TryGetValue(stateName, out var list))
				foreach (var b in list.ToArray()) b.OnStateEnter(this, default, 0);
		}
		/// <summary>Stand-in extra: the behaviour's OnStateEnter runs whenever Play(stateName) enters that state.</summary>
		public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
		{
			if (!behaviours.TryGetValue(stateName, out var list)) behaviours[stateName] = list = new List<StateMachineBehaviour>();
			list.Add(behaviour);
		}
	}
	public struct AnimatorStateInfo { }
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public sealed class Animation : Behaviour
	{
		public bool Play() => true;
	}

	public class AnimationCurve
	{
		float t0, v0, t1, v1;
		// Unity's EaseInOut: two keys with flat tangents, i.e. a smooth step between them.
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
		public float Evaluate(float time)
		{
			if (t1 <= t0) return time < t1 ? v0 : v1;
			float u = Mathf.Clamp01((time - t0) / (t1 - t0));
			return v0 + (v1 - v0) * u * u * (3 - 2 * u);
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play()
		{
			// isPlaying stays true until Stop, even for a clip that doesn't loop. In Unity it
			// turns false once the clip ends.
			isPlaying = true;
			Debug.Log("[Audio] play " + clip.name);
		}
		public void Stop() => isPlaying = false;
	}
}
