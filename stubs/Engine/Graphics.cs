// Stand-in for the Unity engine (UnityEngine): vectors, colours, textures (PNG size read, PNG encoding), sprites, animation, audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public override string ToString() => $"({x:F1}, {y:F1})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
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
		public static Color black => new Color(0, 0, 0);
		public static Color clear => new Color(0, 0, 0, 0);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f);
		public static Color gray => grey;
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
		public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	// Pixels are kept (row 0 at the bottom, as in Unity); LoadImage reads only a PNG's size and leaves the pixels blank.
	public class Texture2D : Texture
	{
		Color32[] px;
		public TextureFormat format { get; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}
		Color32[] P => px != null && px.Length == width * height ? px : px = new Color32[width * height];

		public Color GetPixel(int x, int y) => P[y * width + x];
		public void SetPixel(int x, int y, Color color) => P[y * width + x] = color;
		public Color[] GetPixels() => GetPixels(0, 0, width, height);
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = P[(y + j) * width + x + i];
			return r;
		}
		public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) P[(y + j) * width + x + i] = colors[j * blockWidth + i];
		}
		public Color32[] GetPixels32() => (Color32[])P.Clone();
		public void SetPixels32(Color32[] colors) => px = (Color32[])colors.Clone();
		// The "screen" is blank: the read area becomes opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height && destY + j < height; j++)
				for (int i = 0; i < (int)source.width && destX + i < width; i++) P[(destY + j) * width + destX + i] = new Color32(0, 0, 0, 255);
		}
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") return false;
			width = BE(data, 16);
			height = BE(data, 20);
			px = null;
			return true;
		}
		static int BE(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 4];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						var c = P[y * width + x];
						row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
					}
					z.Write(row);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			Chunk(png, "IHDR", Int(width).Concat(Int(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}
		static byte[] Int(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		static byte[] Int(int v) => Int((uint)v);
		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (var b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(Int(data.Length));
			s.Write(body);
			s.Write(Int(~crc));
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
	}

	// Keeps parameters and the state played; no state machine runs. Test-facing: CurrentState, HasTrigger, GetBool.
	public class Animator : Behaviour
	{
		Dictionary<string, bool> triggers = new Dictionary<string, bool>(), bools = new Dictionary<string, bool>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
		public string CurrentState { get; private set; }

		public void SetTrigger(string name) => triggers[name] = true;
		public void ResetTrigger(string name) => triggers.Remove(name);
		public bool HasTrigger(string name) => triggers.ContainsKey(name);
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
		public void SetInteger(string name, int value) => ints[name] = value;
		public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

		public void Play(string stateName)
		{
			CurrentState = stateName;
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
		public bool isPlaying { get; private set; }
		public bool Play() => isPlaying = true;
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
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class AudioClip : Object
	{
		/// <summary>Stand-in extra: a named clip without samples.</summary>
		public static AudioClip Create(string name) => new AudioClip { name = name };
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public void Play()
		{
			isPlaying = true;
			Debug.Log("[Audio] play " + clip?.name);
		}
		public void PlayDelayed(float delay) => Play();
		public void PlayOneShot(AudioClip clip) => Debug.Log("[Audio] play " + clip?.name);
		public void Stop() => isPlaying = false;
	}
}
