/*
 * Shows a horizontal strip of thumbnails that the user can drag, built under a generated "Sliding
 * Part" child. Initialize lays out a given set of sprites. InitializePhotos loads camera-roll
 * JPEGs from disk, up to 12 at a time, and passes them to Initialize. MouseDown, MouseMove and
 * MouseUp receive raycast hits: dragging moves the strip, and releasing springs it back inside its
 * limits. In photo mode, release also pages in neighbouring photos through LoadMore. Taps and
 * clicks raise OnImageSelected, while a delete child removes the file and rebuilds the strip.
 * Camera permission polling dims or enables the main button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

[RequireComponent(typeof(ScreenAnchor))]
public class DorriBexHotspotImageSlider : MonoBehaviour {

	/// <summary>
	/// Used both as the gap between thumbnails in world units and as the largest drag distance that
	/// still counts as a tap.
	/// </summary>
	private const float THUMB_SPACING = 0.1f;
	
	private Vector2 touchStartPosition = Vector2.zero;
	
	public SpriteRenderer imageThumbnail;
	
	/// <summary>
	/// When set, the first slot and an extra 0.5 units are left empty before the first thumbnail.
	/// </summary>
	public bool shiftByOne = false;
	
	/// <summary>
	/// initialX is the strip's rest (rightmost) x. slideX first holds the visible world width, then
	/// becomes the leftmost x the strip may reach.
	/// </summary>
	private float initialX;
	private float slideX;
	
	/// <summary>
	/// True between MouseDown and release; Update also clears it when the touch ends, so a late
	/// MouseUp is ignored.
	/// </summary>
	private bool downState = false;
	
	private float lastX = 0;
	
	private Transform slidingPart;
	
	public Transform mainButton;
	public Transform galleryButton;
	public bool isCustomPhoto = false;
	

	public TextMesh loaderText;

	
	private Transform t;
	
	/// <summary>
	/// Both events start with empty handlers, so they can be raised without subscribers.
	/// </summary>
	public event Action<Sprite, string> OnImageSelected = (s, n) => { };
	
	public event Action OnImageDeleted = () => { };
	
	/// <summary>
	/// Camera-roll paths in descending order; LoadMore uses indexes into this list for paging.
	/// </summary>
	private List<string> allSortedMBHImagesPaths = new List<string>();
	
	/// <summary>
	/// sprites and spriteNames are filled together in Initialize, index for index.
	/// </summary>
	private List<Sprite> sprites = new List<Sprite>();
	private List<string> spriteNames = new List<string>();
	
	private ScreenAnchor anchor;
	
	private Vector2 cacheV2 = new Vector2();
	private Vector3 cacheV3 = new Vector3();
	/// <summary>
	/// Keeps a second LoadMore from starting while one is still running.
	/// </summary>
	private bool loadingContent = false;

	private void Awake() {
		
		t = transform;
		
		anchor = GetComponent<ScreenAnchor>();
		anchor.smoothAnchor = false;
		
		// The drag collider stays off until Initialize finds the strip wider than the screen.
		collider2D.enabled = false;
		
		Resources.UnloadUnusedAssets();
	}

	private void Update () {
		
		if(downState) {
			
			if(Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Canceled || Input.touches[0].phase == TouchPhase.Ended) {
				downState = false;
			}
		}
	}
	
	private void OnApplicationPause(bool pauseStatus) {
		
		if(pauseStatus) {
			StartCoroutine(CheckCameraPermission());
		}
	}
	
	
	public void Initialize(Sprite[] images, bool isPhoto = false) {
		
		KeychainWrapper.Log("Initialize(): isPhoto? " + isPhoto + "\nimages number=" + images.Length);
		isCustomPhoto = isPhoto;
		
		downState = false;
		
		FlushSlider();
		
		sprites.Clear();
		sprites.AddRange(images);
		
		spriteNames.Clear();
		
		if(isCustomPhoto) {
			// Photo sprites are named from "PIC_" onward with ".jpg" removed, so each name must
			// contain "PIC_".
			spriteNames.AddRange(sprites.Select(sp => sp.name.Substring(sp.name.IndexOf("PIC_")).Replace(".jpg", string.Empty)));
		} else {
			spriteNames.AddRange(sprites.Select(sp => sp.name));
		}
		
		// The old strip is already flushed, so an empty set leaves the slider empty.
		if(sprites.Count <= 0 || imageThumbnail == null) {
			return;
		}
			
		// Orthographic size is half the view height, so this gives the visible width; a size of 5
		// at 1920x1080 gives about 17.78.
		slideX = Camera.main.orthographicSize * Screen.width / Screen.height * 2;
		float thumbWidth = 0;
		
		float minX = float.PositiveInfinity;
		float maxX = float.NegativeInfinity;
		
		slidingPart = new GameObject("Sliding Part").transform;
		slidingPart.parent = t;
		slidingPart.localPosition = Vector3.zero;
		
		if(mainButton != null) {
			// The buttons are reparented with their world position kept, so they scroll together
			// with the thumbnails.
			mainButton.SetParent(slidingPart, true);
		}
		
		if(galleryButton != null) {
			galleryButton.SetParent(slidingPart, true);
		}
		
		for(int i = 0; i < sprites.Count; i++) {
			
			SpriteRenderer newThumbnail = Instantiate(imageThumbnail, t.position, Quaternion.identity) as SpriteRenderer;
			
			newThumbnail.sprite = sprites[i];
			newThumbnail.name = string.IsNullOrEmpty(newThumbnail.sprite.name) ? spriteNames[i] : newThumbnail.sprite.name;
			
			try {
			newThumbnail.GetComponent<ClickListener>().OnElementClicked += HandleClicks;
			} catch { }
			
			// In photo mode the first child, the delete control, is turned on. HandleClicks tells
			// it apart by its "deletephoto" identity.
			if(isPhoto && newThumbnail.transform.childCount > 0) {
				Transform t = newThumbnail.transform.GetChild(0);
				t.gameObject.SetActive(true);

				try {
				t.GetComponent<ClickListener>().OnElementClicked += HandleClicks;
				} catch { }
			}
			
			newThumbnail.transform.parent = slidingPart;
			
			// The width is measured once, from the first thumbnail, and used for all of them.
			if(thumbWidth <= 0) {
				thumbWidth = newThumbnail.bounds.size.x;
			}
			
			cacheV3 = Vector3.zero;
			if(shiftByOne) {
				// With thumbWidth 1 and i = 0 the shifted x is 0.5 + 1 + 0.1 + 0.5 = 2.1, against
				// 0.5 without the shift.
				cacheV3.x = 0.5f + (i + 1) * thumbWidth + (i + 1) * THUMB_SPACING + 0.5f * thumbWidth;
			} else {
				cacheV3.x = (i * thumbWidth) + (i * THUMB_SPACING) + (0.5f * thumbWidth);
			}
			newThumbnail.transform.localPosition = cacheV3;
			
			minX = Mathf.Min(minX, newThumbnail.bounds.min.x);
			maxX = Mathf.Max(maxX, newThumbnail.bounds.max.x);
		}

		// The span is measured from the strip's own origin, so any empty space from shiftByOne is
		// counted.
		minX = slidingPart.position.x;
		
		anchor.Anchor(true);
		if(mainButton != null) {
			mainButton.SendMessage("Anchor", true);
		}
		
		if(galleryButton != null) {
			galleryButton.SendMessage("Anchor", true);
		}

		// If the content fits within the view minus a 0.2 margin, dragging is turned off and child
		// colliders move to the InputControls layer to be tapped directly. Otherwise slideX
		// becomes the left limit: with initialX 0, span 25 and view 17.78, it is -(25 - 17.78 +
		// 0.2) = -7.42.
		if(maxX - minX <= slideX - 0.2f) {
			
			gameObject.layer = 0;
			
			collider2D.enabled = false;
			
			Collider2D[] colls = GetComponentsInChildren<Collider2D>();
			foreach(Collider2D c in colls) {
				c.gameObject.layer = LayerMask.NameToLayer("InputControls");
			}
		} else {
			initialX = slidingPart.position.x;
			slideX = initialX - (maxX - minX - slideX + 0.2f);
			collider2D.enabled = true;
		}
	}
	
	/// <summary>
	/// imagePaths is only checked for being empty; the photos are read again from the directory,
	/// starting at index 0.
	/// </summary>
	public IEnumerator InitializeAsync(string[] imagePaths) {
		
		downState = false;
		
		FlushSlider();
		
		Resources.UnloadUnusedAssets();
		
		if(imagePaths.Length == 0 || imageThumbnail == null) { yield break; }
		
		yield return StartCoroutine(InitializePhotos(0));
	}
		
	public IEnumerator InitializePhotos(int startIndex) {
		
		if(loaderText != null) loaderText.gameObject.SetActive(true);
		
		allSortedMBHImagesPaths = new List<string>(GetMBHCustomPicturesPaths());
		
		List<Sprite> camSprites = new List<Sprite>();
		string filePath = string.Empty;
		
		cacheV2 = Vector2.one * 0.5f;
		
		int missed = 0;
		// Up to 12 photos are loaded. Each skip or failure widens the window, so with 2 misses
		// from index 0 the loop reaches index 13.
		for(int i = startIndex; i < startIndex + 12 + missed && i < allSortedMBHImagesPaths.Count; i++) {
			
			filePath = allSortedMBHImagesPaths[i];
			// This filter is stricter than the one in GetMBHCustomPicturesPaths: it requires
			// "PIC_MBH" or "PIC_MB_H".
			if(!filePath.Contains("PIC_MBH") && !filePath.Contains("PIC_MB_H")) { missed++; continue; }
			
			Sprite loadedSprite = null;
			string sName = filePath.Substring(filePath.IndexOf("PIC_")).Replace(".jpg", string.Empty);
			
			// A sprite that is already loaded is reused instead of loading its texture again.
			if(sprites.Where(s => s.name.Contains(sName)).ToList().Count <= 0) {
				
				WWW fileAccess = new WWW("file://" + filePath);
				yield return fileAccess;
				
				if(!string.IsNullOrEmpty(fileAccess.error) || !fileAccess.isDone || fileAccess.texture == null) {
					
					KeychainWrapper.Log(fileAccess.error);
					missed++;
					continue;
				}
				
				// The pivot is at the centre, with 70 pixels per world unit.
				loadedSprite = Sprite.Create(fileAccess.texture, new Rect(0, 0, fileAccess.texture.width, fileAccess.texture.height), cacheV2, 70f);
			} else {
				loadedSprite = sprites.Where(s => s.name.Contains(sName)).FirstOrDefault();
			}
		
			loadedSprite.name = sName;
			camSprites.Add(loadedSprite);
		
		}
		
		Initialize(camSprites.ToArray(), true);
		
		if(loaderText != null) loaderText.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Ignores its argument and reloads from the first photo.
	/// </summary>
	private void AddTexture(object[] data) {
		StartCoroutine(InitializePhotos(0));
	}
	
	private void MouseDown(RaycastHit2D hit) {
		
		if(slidingPart != null) {
			// Stops any running spring-back, so the finger takes control of the strip at once.
			iTween.Stop(slidingPart.gameObject);
		}
		
		downState = true;
		
		touchStartPosition = hit.point;
		lastX = hit.point.x;
	}
	
	private void MouseUp(RaycastHit2D hit) {
	
		if(!downState) return;
		
		downState = false;
		
		if(slidingPart != null) {
			// Past the left limit the strip springs back to slideX; in photo mode the next page is
			// loaded first.
			if(slidingPart.position.x < slideX) {
				
				Action onLoadedAction = () => {
					iTween.MoveTo(slidingPart.gameObject, iTween.Hash("time", 0.575f, "x", slideX, "easetype", iTween.EaseType.easeOutElastic));
				};
				
				if(isCustomPhoto) {
					
					StartCoroutine(LoadMore(false, onLoadedAction));
					
				} else {
					
					onLoadedAction();
				}
			} else if (slidingPart.position.x > initialX){
				
				Action onLoadedAction = () => {
					// AnchorButtons runs on every frame of the tween, which keeps the buttons at
					// their anchor offsets while the strip springs back.
					iTween.MoveTo(slidingPart.gameObject, 
					              iTween.Hash("time", 0.575f,
					                          "x", initialX,
					                          "onupdate", "AnchorButtons", "onupdatetarget", this.gameObject,
					                          "easetype", iTween.EaseType.easeOutElastic));
				};
				
				if(isCustomPhoto) {
					
					StartCoroutine(LoadMore(true, onLoadedAction));
				} else {
					
					onLoadedAction();
				}
			}
		}
		
		// A movement shorter than THUMB_SPACING counts as a tap. A zero-length Linecast at the
		// first touch's position acts as a point test on the InputControlsChild layer.
		if(Vector2.Distance(touchStartPosition, hit.point) < THUMB_SPACING) {
			
			cacheV2 = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
			hit = Physics2D.Linecast(cacheV2, cacheV2, 1 << LayerMask.NameToLayer("InputControlsChild"));
			if(hit) {
				OnImageSelected(((SpriteRenderer)hit.collider.renderer).sprite, hit.transform.gameObject.name);
			}
		}
	}
	
	private void MouseMove(RaycastHit2D hit) {
		
		if(slidingPart == null) return;
		
		// Moves the strip by the x change since the last event; y is left as it is.
		slidingPart.Translate(hit.point.x - lastX, 0, 0);
		
		lastX = hit.point.x;
	}
	
	private void HandleClicks(ClickListener sender) {
		if(sender.identity.ToLower() == "deletephoto") {
			DeletePhoto(sender.transform.parent.gameObject.name);
		} else {
			OnImageSelected(((SpriteRenderer)sender.renderer).sprite, sender.gameObject.name);
		}
	}
	
	private IEnumerator LoadMore(bool previous, Action onLoadFinishedCallback) {
		
		if(loadingContent) { yield break; }
		
		loadingContent = true;
			
		int headIndexInPaths = 0;
		int indexFromStart = 0;
		
		if(previous) {
			// Paging starts 7 entries before the first shown photo (previous) or the last one
			// (next), clamped at 0. For example, a last photo at index 11 reloads from index 4.
			headIndexInPaths = allSortedMBHImagesPaths.FindIndex(p => p.Contains(spriteNames.FirstOrDefault()));
			indexFromStart = Mathf.Clamp(headIndexInPaths - 7, 0, allSortedMBHImagesPaths.Count);
		} else {
			headIndexInPaths = allSortedMBHImagesPaths.FindIndex(p => p.Contains(spriteNames.LastOrDefault()));
			indexFromStart = Mathf.Clamp(headIndexInPaths - 7, 0, allSortedMBHImagesPaths.Count);
		}
		
		// Equal indexes, as when the head is at 0, mean there is nothing to reload. The callback
		// still runs, so the strip still springs back.
		if(headIndexInPaths != indexFromStart) {
			yield return StartCoroutine(InitializePhotos(indexFromStart));
		} else {
			yield return null;
		}
		
		if(onLoadFinishedCallback != null) {
			onLoadFinishedCallback();
		}
		
		loadingContent = false;
	}
	
	private void AnchorButtons() {
		if(mainButton != null) {
			// Sets each button's local position to its ScreenAnchor distanceFromBorder.
			mainButton.transform.localPosition = (Vector3)mainButton.GetComponent<ScreenAnchor>().distanceFromBorder;
		}
		
		if(galleryButton != null) {
			galleryButton.transform.localPosition = (Vector3)galleryButton.GetComponent<ScreenAnchor>().distanceFromBorder;
		}
	}
	
	private void FlushSlider() {
		
		// Children are collected before the buttons are reparented, so the old Sliding Part is
		// destroyed while the buttons survive.
		List<GameObject> childs = new List<GameObject>();
		
		for(int i = 0; i < t.childCount; i++) {
			childs.Add(t.GetChild(i).gameObject);
		}
		
		if(mainButton != null) {
			mainButton.SetParent(t, true);
		}
		
		if(galleryButton != null) {
			galleryButton.SetParent(t, true);
		}
		
		childs.RemoveAll(go => 
			(mainButton != null && go.GetInstanceID() == mainButton.gameObject.GetInstanceID()) ||
			(galleryButton != null && go.GetInstanceID() == galleryButton.gameObject.GetInstanceID())
		);
		
		childs.ForEach(go => {
			Destroy(go);
		});
		
		childs.Clear();
		childs = null;
	}
	
	private void DeletePhoto(string pictureGOName) {
		
		// Raised before anything is changed. The editor's chosen image is then cleared if its
		// imageID contains this photo's name.
		OnImageDeleted();
		string picName = pictureGOName.Substring(pictureGOName.IndexOf("PIC_")).Replace(".jpg", string.Empty);
		
		if(!string.IsNullOrEmpty(DorriBexHotspotControls.instance.imageID)) {
			if(DorriBexHotspotControls.instance.imageID.Contains(picName)) {
				DorriBexHotspotControls.instance.chosenImageRenderer.sprite = null;
				DorriBexHotspotControls.instance.imageID = string.Empty;
			}
		}
		
		// The file is rebuilt from cameraRollPath; any deletion error is swallowed.
		string path = Registry.cameraRollPath + picName + ".jpg";
		try {
			if(File.Exists(path)) {
				
				File.Delete(path);
			}
		} catch { }
		
		if (spriteNames.Where(sn => sn.Contains(picName)).ToList().Count > 0) {
			spriteNames.RemoveAll(sn => sn.Contains(picName));
		}
		
		if (sprites.Where(s => s.name.Contains(picName)).ToList().Count > 0) {
			sprites.RemoveAll(s => s.name.Contains(picName));
		}
				
		if (allSortedMBHImagesPaths.Where(sn => sn.Contains(picName)).ToList().Count > 0) {
			allSortedMBHImagesPaths.RemoveAll(sn => sn.Contains(picName));
		}
		
		// Rebuilds the strip from the first photo after the file is gone.
		StartCoroutine(InitializeAsync(GetMBHCustomPicturesPaths()));
	}
	
	public static string[] GetMBHCustomPicturesPaths() {
		
		List<string> allPics = new List<string>(Directory.GetFiles(Registry.cameraRollPath, "*.jpg"));
		
		// Keeps only JPEGs whose path contains "MBH" or "MB_H", newest-looking names first by
		// descending string order.
		allPics.RemoveAll(ip => !ip.Contains("MBH") && !ip.Contains("MB_H"));
		
		allPics = allPics.OrderByDescending(path => path).ToList();
		return allPics.ToArray();
	}
	
	public void EnableCameraButton() {
		
		StartCoroutine(CheckCameraPermission());
	}
	
	private IEnumerator CheckCameraPermission() {
		
		int permission = -1;
		
		KeychainWrapper.Log("Permission: " + permission);
		// Polls every 0.1 s until the native check returns a value of 0 or more. A positive value
		// enables the main button's collider at full opacity; 0 disables it and halves its alpha.
		while((permission = iOSNative.CheckCameraAuthorization()) < 0) {
			
			yield return new WaitForSeconds(0.1f);
		}
		
		KeychainWrapper.Log("Permission: " + permission);
		SpriteRenderer renderr = mainButton.GetComponent<SpriteRenderer>();
		if(renderr != null) {
			Color c = renderr.color;
			c.a = permission > 0 ? 1f : 0.5f;
			renderr.color = c;
		}
		
		CircleCollider2D coll = mainButton.GetComponent<CircleCollider2D>();
		if(coll != null) {
			coll.enabled = permission > 0;
		}
		
		iOSNative.ResetCameraCheck();
	}
}
