/*
 * Swaps a texture on this object for a larger "_h.png" image, loaded from local storage or from a
 * repository address kept in PlayerPrefs. Awake picks the kind of target from the components
 * present, adds the component to the static queue, and creates one persistent downloader object
 * for all instances. The downloader dequeues each entry and waits on Download, which reads the
 * current texture's name and passes it to LoadTexture. LoadTexture serves the image from a static
 * cache by name, or else loads it, saves it to disk and caches it. SetTexture then applies the
 * image and removes this component.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdaptiveTexture : MonoBehaviour
{
	/// <summary>
	/// Chosen once in Awake; decides which Download routine runs and what SetTexture receives.
	/// </summary>
	private enum TextureType {
		Texture,
		Sprite,
		UITexture,
		Atlas
	}

	/// <summary>
	/// The image repository's address is a setting, kept under this PlayerPrefs key.
	/// </summary>
	private const string KEY_IMAGE_REPOSITORY = "image_repository";
	/// <summary>
	/// Appended to Application.persistentDataPath; each file there is named after its texture plus
	/// "_h.png".
	/// </summary>
	private const string DATA_SUBPATH     = "/tex_h/";
		
	private TextureType textureType;
	/// <summary>
	/// Used only for sprites, scaled by new width over old width so the world size stays the same:
	/// 300 with a 512-pixel old texture and a 1024-pixel new one gives 600, and 512/300 equals
	/// 1024/600.
	/// </summary>
	public	   float	originalPixelToUnits = 300.0f;

	/// <summary>
	/// Public so the downloader can dequeue from it; Awake is its only writer here.
	/// </summary>
	public static Queue<AdaptiveTexture>			queue  = new Queue<AdaptiveTexture>();
	private static AdaptiveTextureDownloader		downloader = null;
	private static string							dataPath = null;
	/// <summary>
	/// Shared by all instances, so each texture name is loaded at most once and later objects reuse
	/// the Texture2D.
	/// </summary>
	private static Dictionary<string, Texture2D>	loadedTextures = new Dictionary<string, Texture2D>();

	private void Awake()
	{
		// The order of checks decides ties: an object with a UITexture and a renderer is treated
		// as UITexture.
		if(GetComponent<UITexture>() != null) {
			textureType = TextureType.UITexture;
		}
		else if(GetComponent<UISprite>() != null) {
			textureType = TextureType.Atlas;
		}
		else if(renderer != null) {
			if(renderer is SpriteRenderer) {
				textureType = TextureType.Sprite;
			}
			else {
				textureType = TextureType.Texture;
			}
		}
		else {
			// With no supported target, the component removes itself before being queued.
			DestroyImmediate(this);
			return;
		}
				
		queue.Enqueue(this);

		// The first instance sets the path and later instances reuse it.
		if(string.IsNullOrEmpty(dataPath)) {
			dataPath = Application.persistentDataPath + DATA_SUBPATH;
		}

		// One downloader is created lazily and kept across scene loads, so the queue keeps being
		// processed after scene changes.
		if(downloader == null) {
			GameObject go = new GameObject("Adaptive Texture Downloader");
			DontDestroyOnLoad(go);
			downloader = go.AddComponent<AdaptiveTextureDownloader>();
		}
	}

	/// <summary>
	/// Runs one load at a time because the downloader waits on this before taking the next entry;
	/// the load runs on the downloader, so it ends even when this object goes with its scene.
	/// </summary>
	public IEnumerator Download()
	{
		switch(textureType) {
			case TextureType.Texture:		yield return downloader.StartCoroutine(DownloadTexture());		break;
			case TextureType.Sprite:		yield return downloader.StartCoroutine(DownloadSprite());		break;
			case TextureType.UITexture:		yield return downloader.StartCoroutine(DownloadUITexture());	break;
			default:						yield return downloader.StartCoroutine(DownloadAtlas());		break;
		}
	}

	private IEnumerator DownloadTexture()
	{
		// Returning early skips SetTexture, so the component stays on the object without being
		// changed.
		if(renderer.material == null || renderer.material.mainTexture == null) {
			yield break;
		}

		string textureName = renderer.material.mainTexture.name;
		yield return downloader.StartCoroutine(LoadTexture(textureName, renderer.material));
	}

	private IEnumerator DownloadSprite()
	{
		SpriteRenderer r = (SpriteRenderer) renderer;

		if(r.sprite == null || r.sprite.texture == null) {
			yield break;
		}
		
		string textureName = r.sprite.texture.name;
		yield return downloader.StartCoroutine(LoadTexture(textureName, r));
	}

	private IEnumerator DownloadUITexture()
	{
		UITexture uiTexture = GetComponent<UITexture>();
		
		if(uiTexture.mainTexture == null) {
			yield break;
		}

		string textureName = uiTexture.mainTexture.name;
		yield return downloader.StartCoroutine(LoadTexture(textureName, uiTexture));
	}

	private IEnumerator DownloadAtlas()
	{
		UISprite uiSprite = GetComponent<UISprite>();

		if(uiSprite.atlas == null || uiSprite.atlas.spriteMaterial == null || uiSprite.atlas.spriteMaterial.mainTexture == null) {
			yield break;
		}

		string textureName = uiSprite.atlas.spriteMaterial.mainTexture.name;
		yield return downloader.StartCoroutine(LoadTexture(textureName, uiSprite.atlas.spriteMaterial));
	}

	private IEnumerator LoadTexture(string textureName, object target)
	{
		Texture2D newTexture;

		// A cache hit skips the disk, the network and the save, and goes straight to SetTexture.
		if(!loadedTextures.TryGetValue(textureName, out newTexture))
		{
			bool alreadyDownloaded 	= File.Exists(dataPath + textureName + "_h.png");
			
			// If WiFi, download, otherwise only if downloaded
			if(!Registry.downloadWithCarrierDataConnection && !alreadyDownloaded && Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
				yield break;
			}

			string path = (alreadyDownloaded ? "file://" + dataPath : PlayerPrefs.GetString(KEY_IMAGE_REPOSITORY)) + textureName + "_h.png";
			
			// If not downloaded, download and save
			WWW request = new WWW(path);
			yield return request;

			// On error nothing is cached or written, and the component is left in place.
			if(!string.IsNullOrEmpty(request.error) || !request.isDone) {
				yield break;
			}

			newTexture = request.texture;

			if(!alreadyDownloaded) {
				// The directory is created before the write so the first save does not fail on a
				// missing folder.
				Directory.CreateDirectory(dataPath);
				File.WriteAllBytes(dataPath + textureName + "_h.png", newTexture.EncodeToPNG());
			}

			loadedTextures.Add(textureName, newTexture);

			// An object gone with its scene during the request keeps its copy for the next one.
			if(this == null) {
				yield break;
			}
		}
		SetTexture(target, newTexture);
	}

	/// <summary>
	/// Material targets (this includes the atlas material) and UITexture targets only get a new
	/// mainTexture. SpriteRenderer targets get a new Sprite built over the whole texture.
	/// </summary>
	private void SetTexture(object target, Texture2D texture)
	{
		if(target is Material) {
			((Material) target).mainTexture = texture;
		}
		else if(target is UITexture) {
			((UITexture) target).mainTexture = texture;
		}
		else if(target is SpriteRenderer) {
			SpriteRenderer r = (SpriteRenderer) target;

			Bounds bounds = r.bounds;
			Sprite s = r.sprite;

			Vector2 pivot 	= Vector2.zero;
			// The pivot is the fraction of the old bounds at which the transform sits, which keeps
			// the object anchored in the same place. With x at 1, bounds min at 0 and size 4,
			// pivot.x is 0.25.
			pivot.x		  	= (transform.position.x - bounds.min.x) / bounds.size.x;
			pivot.y 		= (transform.position.y - bounds.min.y) / bounds.size.y;
			
			Sprite newSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), pivot, originalPixelToUnits * texture.width / s.texture.width);
			r.sprite = newSprite;
		}
		// Reached after each of the three branches, so every successful apply removes the
		// component.
		Destroy(this);
	}
}
