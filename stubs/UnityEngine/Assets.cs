// Stand-in for Unity's asset types (textures with real pixels, sprites, materials, meshes, text and audio assets) and the immediate-mode GUI, which draws nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public float mipMapBias;
		public int anisoLevel = 1;
	}

	/// <summary>A texture with real RGBA pixels (8 bits a channel); row 0 is the bottom row, as in Unity.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.format = format;
			Resize(width, height);
		}

		bool opaque { get { return format == TextureFormat.RGB24; } }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			if (opaque)
				for (int i = 0; i < pixels.Length; i++)
					pixels[i].a = 1f;
			return true;
		}

		int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
				return v < 0 ? 0 : v >= size ? size - 1 : v;
			return ((v % size) + size) % size;
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[Wrap(y, height) * width + Wrap(x, width)];
		}

		/// <summary>Stores a colour as 8 bits a channel, as the RGBA formats do.</summary>
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height)
				return;
			pixels[y * width + x] = new Color(ToByte(color.r) / 255f, ToByte(color.g) / 255f, ToByte(color.b) / 255f, opaque ? 1f : ToByte(color.a) / 255f);
		}

		static byte ToByte(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255f); }

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < pixels.Length && i < colors.Length; i++)
				SetPixel(i % width, i / width, colors[i]);
		}

		/// <summary>Reads the screen, which here is always blank: the area read turns opaque black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = destY; y < destY + (int)source.height && y < height; y++)
				for (int x = destX; x < destX + (int)source.width && x < width; x++)
					SetPixel(x, y, new Color(0f, 0f, 0f));
		}

		public void Apply() { }
		public void Compress(bool highQuality) { }

		/// <summary>Decodes PNG or JPG bytes into this texture, which takes the image's size.</summary>
		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			format = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue ? TextureFormat.RGB24 : TextureFormat.RGBA32;
			Resize(image.Width, image.Height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
				}
			return true;
		}

		byte[] TopDownBytes()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = ToByte(c.r);
					data[i + 1] = ToByte(c.g);
					data[i + 2] = ToByte(c.b);
					data[i + 3] = ToByte(c.a);
				}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
				return stream.ToArray();
			}
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>Local bounds in world units: the rect's size over pixelsPerUnit, placed so the pivot is at the origin.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		/// <summary>Makes a sprite; the pivot is given as a 0..1 fraction of the rect.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit
			};
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		/// <summary>The renderer that made this material as its own copy (see Renderer.material).</summary>
		internal Renderer owner;
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;

		public Material(Shader shader)
		{
			this.shader = shader;
			if (shader != null)
				name = shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
			name = source.name;
		}

		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0f; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
	}

	public class Font : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text)
		{
			this.text = text;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Length in seconds; settable so the player and Resources can give one.</summary>
		public float length { get; set; }
	}

	public class GUIStyle
	{
	}

	public class GUISkin : Object
	{
		public GUIStyle textArea { get; set; } = new GUIStyle();
	}

	/// <summary>Immediate-mode GUI: nothing is drawn and there is never input, so controls return what they were given.</summary>
	public static class GUI
	{
		public static string TextArea(Rect position, string text) { return text; }
		public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
	}

	public static class GUILayout
	{
		public static void Box(string text) { }
	}
}
