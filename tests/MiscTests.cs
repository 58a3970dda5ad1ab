using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// High-resolution textures, keyboard text entry and the quality level.
/// </summary>
public class MiscTests
{
	static byte[] Png(int size)
	{
		return new Texture2D(size, size).EncodeToPNG();
	}

	/// <summary>A small local server of high-resolution textures (the first car's body only), counting the requests it answers;
	/// it answers those it lacks after the delay given.</summary>
	sealed class TextureServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string url;
		public int requests;

		public TextureServer(int delay = 0)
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
					byte[] body = c.Request.Url.LocalPath == "/hires/Car 1 (Van)_h.png" ? Png(160) : null;
					if (body == null) Thread.Sleep(delay);
					c.Response.StatusCode = body == null ? 404 : 200;
					if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose() { listener.Stop(); listener.Close(); }
	}

	static string Saved(Player player) { return Path.Combine(player.settings.DataFolder, "tex_h", "Car 1 (Van)_h.png"); }

	/// <summary>From the garage's slideshow to the first car, driven in: its body (80 pixels wide, 4 units).</summary>
	static SpriteRenderer FirstCar(Player player)
	{
		player.Do("tap 512,384");
		player.Run(1f);
		player.Do("tap PickCar1");
		player.Run(2f);
		return Player.Find("Car 1 (Van)(Clone)").GetComponent<SpriteRenderer>();
	}

	[Fact]
	public void OnWiFiTheGarageDownloadsItsHighResolutionTexturesAndSavesThem()
	{
		using TextureServer server = new TextureServer();
		Player player = StartTests.Start("garage", "--hires", server.url);
		// The slides are not on the server: they keep their low-resolution texture, and nothing is saved.
		Assert.Equal(3, server.requests);
		Assert.Equal(205, Player.Find("Slide1").GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.False(Directory.Exists(Path.GetDirectoryName(Saved(player))));

		SpriteRenderer car = FirstCar(player);
		Assert.Equal(160, car.sprite.texture.width);
		Assert.Equal(4f, car.bounds.size.x, 3);
		Assert.True(File.Exists(Saved(player)));
		Assert.Null(car.GetComponent<AdaptiveTexture>());
	}

	[Fact]
	public void ASceneLeftWhileItsTextureLoadsLeavesTheNextScenesTexturesLoading()
	{
		using TextureServer server = new TextureServer(2000);
		Player player = StartTests.Start("garage", "--hires", server.url);
		// The slides end while the last one's request is unanswered.
		Assert.Equal(160, FirstCar(player).sprite.texture.width);
	}

	[Theory]
	[InlineData(false, false, 80)]
	[InlineData(true, false, 160)]
	[InlineData(false, true, 8)]
	public void OnCarrierDataItDownloadsOnlyWhenTheSettingAllowsAndUsesASavedCopy(bool allowed, bool saved, int width)
	{
		using TextureServer server = new TextureServer();
		Player player = StartTests.Start("garage", "--network", "carrier", "--hires", server.url);
		Registry.downloadWithCarrierDataConnection = allowed;
		if (saved)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Saved(player)));
			File.WriteAllBytes(Saved(player), Png(8));
		}
		Assert.Equal(width, FirstCar(player).sprite.texture.width);
		Assert.Equal(allowed ? 1 : 0, server.requests);
		Assert.Equal(allowed || saved, File.Exists(Saved(player)));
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
		int completions = 0;
		box.OnTextInputCompleted += t => { completed = t; completions++; };
		Assert.True(player.Do("tap NameBox"));
		Assert.True(box.editing);
		Assert.True(player.Do("type Ro4berta"));
		Assert.False(box.editing);
		Assert.Equal("Rober", completed);
		Assert.Equal(1, completions);
		Assert.Equal("Rober", box.textField.text);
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
