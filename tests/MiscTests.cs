using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// High-resolution textures, keyboard text entry, the log viewer and the quality level.
/// </summary>
public class MiscTests
{
	/// <summary>A sprite object with an AdaptiveTexture over a 4x4 texture named "card", as a scene would hold it.</summary>
	static SpriteRenderer Card()
	{
		SpriteRenderer r = null;
		Engine.Build(() =>
		{
			Texture2D low = new Texture2D(4, 4) { name = "card" };
			r = Make.Add<SpriteRenderer>(Make.Go("Card"));
			r.sprite = Sprite.Create(low, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 300f);
			Make.Add<AdaptiveTexture>(r.gameObject);
		});
		return r;
	}

	static byte[] Png(int size)
	{
		return new Texture2D(size, size).EncodeToPNG();
	}

	/// <summary>A small local server of high-resolution textures, counting the requests it answers.</summary>
	sealed class TextureServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string url;
		public int requests;

		public TextureServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/hires/";
			probe.Stop();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext c;
					try { c = listener.GetContext(); } catch { return; }
					Interlocked.Increment(ref requests);
					byte[] body = c.Request.Url.AbsolutePath == "/hires/card_h.png" ? Png(16) : null;
					c.Response.StatusCode = body == null ? 404 : 200;
					if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose() { listener.Stop(); listener.Close(); }
	}

	static string Saved(Player player) { return Path.Combine(player.settings.DataFolder, "tex_h", "card_h.png"); }

	[Fact]
	public void AdaptiveTextureSwapsInTheSavedCopyFromTheDataFolder()
	{
		Player player = StartTests.Start("story", "--network", "none");
		Directory.CreateDirectory(Path.GetDirectoryName(Saved(player)));
		File.WriteAllBytes(Saved(player), Png(8));
		SpriteRenderer card = Card();
		player.Run(1f);
		Assert.Equal(8, card.sprite.texture.width);
		Assert.Equal(600f, card.sprite.pixelsPerUnit);
		Assert.Null(card.GetComponent<AdaptiveTexture>());
	}

	[Fact]
	public void AdaptiveTextureDownloadsFromTheServerAndSavesIt()
	{
		using TextureServer server = new TextureServer();
		Player player = StartTests.Start("story", "--hires", server.url);
		SpriteRenderer card = Card();
		player.Run(2f);
		Assert.Equal(16, card.sprite.texture.width);
		Assert.True(File.Exists(Saved(player)));
	}

	[Fact]
	public void AdaptiveTextureReadsAServerFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, "card_h.png"), Png(16));
		Player player = StartTests.Start("story", "--hires", folder);
		SpriteRenderer card = Card();
		player.Run(1f);
		Assert.Equal(16, card.sprite.texture.width);
	}

	[Theory]
	[InlineData(false, 4)]
	[InlineData(true, 16)]
	public void OnCarrierDataItDownloadsOnlyWhenTheSettingAllows(bool allowed, int width)
	{
		using TextureServer server = new TextureServer();
		Player player = StartTests.Start("story", "--network", "carrier", "--hires", server.url);
		Registry.downloadWithCarrierDataConnection = allowed;
		SpriteRenderer card = Card();
		player.Run(2f);
		Assert.Equal(width, card.sprite.texture.width);
		Assert.Equal(allowed ? 1 : 0, server.requests);
		Assert.Equal(allowed, File.Exists(Saved(player)));
	}

	[Fact]
	public void AMissingTextureLeavesTheLowResolutionOne()
	{
		using TextureServer server = new TextureServer();
		Player player = StartTests.Start("story", "--hires", server.url);
		SpriteRenderer card = Card();
		card.sprite.texture.name = "other";
		player.Run(2f);
		Assert.Equal(4, card.sprite.texture.width);
		Assert.Equal(1, server.requests);
		Assert.False(Directory.Exists(Path.GetDirectoryName(Saved(player))));
	}

	[Fact]
	public void KeyboardEntryStripsCapsAndCompletes()
	{
		Player player = StartTests.Start("brain", "--master", "installed");
		// A scene of its own, without the dashboard's tiles under the finger.
		Application.LoadLevel("KeyboardEntry");
		player.Run(0.1f);
		TextInputBox box = null;
		Engine.Build(() =>
		{
			Make.MainCamera();
			Make.Add<TouchEventsRaiser>(Make.Go("Touches")).touchElements = 1;
			GameObject go = Make.Go("NameBox", null, 0f, 0f, typeof(BoxCollider2D));
			Make.Add<TextMesh>(Make.Go("Text", go.transform)).text = "";
			box = Make.Add<TextInputBox>(go, b => { b.maxLenght = 5; b.stripOnRegexMatch = "[0-9]"; });
		});
		string completed = null;
		box.OnTextInputCompleted += t => completed = t;
		Assert.True(player.Do("tap NameBox"));
		Assert.True(box.editing);
		Assert.True(player.Do("type Ro4berta"));
		Assert.False(box.editing);
		Assert.Equal("Rober", completed);
		Assert.Equal("Rober", box.textField.text);
	}

	[Fact]
	public void TheLogViewerCollectsTheLog()
	{
		Player player = StartTests.Start("story");
		Reporter reporter = null;
		Engine.Build(() => reporter = Make.Add<Reporter>(Make.Go("Reporter", null, 0f, 0f, typeof(ReporterGUI))));
		Debug.LogError("a problem");
		reporter.show = true;
		player.Run(0.5f);
		Assert.Contains(reporter.logs, l => l.condition == "a problem" && l.type == LogType.Error);
	}

	[Fact]
	public void TheFirstSceneSetsTheQualityLevelForTheScreen()
	{
		QualitySettings.SetQualityLevel(0, true);
		StartTests.Start("garage");
		// The screen is 768 pixels high.
		Assert.Equal(2, QualitySettings.GetQualityLevel());
	}
}
