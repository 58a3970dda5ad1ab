// Stand-in for the device camera as Unity's WebCamTexture shows it: a plain camera that sees one solid colour, at the size asked for.
namespace UnityEngine
{
	public class WebCamTexture : Texture
	{
		/// <summary>What the camera sees: an even grey-blue.</summary>
		static readonly Color seen = new Color(0.5f, 0.6f, 0.7f);

		public bool isPlaying { get; private set; }

		public WebCamTexture(int requestedWidth, int requestedHeight)
		{
			width = requestedWidth;
			height = requestedHeight;
		}

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public Color[] GetPixels()
		{
			Color[] pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = seen;
			return pixels;
		}
	}
}
