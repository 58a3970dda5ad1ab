/*
 * Manages one picture on a story page, which is an element, a background or a speech balloon drawn
 * as an NGUI texture. SaveState copies the live transform, depth, flip, size and balloon text into
 * the serialized fields, and GetClone copies those fields into a separate data object. Setup takes
 * such an object and rebuilds a live asset from it, loading textures from Resources by type and
 * image name. In the editor, the remove, flip, resize and scale controls are shown or hidden. In
 * player mode, dragging and typing are disabled, and Talk plays a sound with a swing or pop
 * animation, guarded by the shared isAnimating flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SCAsset : MonoBehaviour {
	public AssetType type;
	
	//serialized vars
	public string imageName = string.Empty;
	public Vector3 position = Vector3.zero;
	public Quaternion rotation = Quaternion.identity;
	public UITexture assetUITex;
	public int depth;
	public int height = 100;
	/// <summary>
	/// The value -1 marks a size never stored, so Setup measures the texture instead of trusting
	/// this field.
	/// </summary>
	public int width = -1;
	public bool isFlipped;
	public string balloonText = string.Empty;
	
	public TweenAlpha ta;
	public UIPanel panel;
	public UIInput inputText;
	public GameObject removeButton;
	public GameObject flipButton;
	public GameObject[] scaleButtons;
	public GameObject resizeBox;
	
	public enum AssetType {
		Element,
		Background,
		Balloon
	}
	
	StoryEditor editor;
	public UIDragDropItem ddi;
	public UIDragScrollView dscroll;
	
	public BoxCollider coll;
	
	public UILabel balloon_UIL;
	
	AudioSource talkAS;
	bool isAnimating = false;
	
	/// <summary>
	/// Runs before Setup. HideEditButtons at the end needs coll and assetUITex, so both are looked
	/// up first.
	/// </summary>
	void Awake() {
		editor = StoryEditor.instance;
		
		if (assetUITex == null) {
			assetUITex = GetComponent<UITexture>();
		}
		
		if (inputText == null && type == AssetType.Balloon) {
			inputText = GetComponentInChildren<UIInput>();
		}
	
		if (coll == null) {
			coll = GetComponent<BoxCollider>();
		}
		
		if (balloon_UIL == null) {
			balloon_UIL = GetComponentInChildren<UILabel>();
		}
		
		HideEditButtons();
	}
	
	void Start() {
		if (editor.playerMode) {
			if (ddi != null) {
				ddi.enabled = false;	
			}
			
			if (dscroll != null) {
				dscroll.enabled = false;	
			}
			
			if (inputText != null) {
				inputText.enabled = false;	
			}
		}
	}
	
	
	/// <summary>
	/// Elements, and balloons not already auto-sizing, get a collider 150 units larger than the
	/// drawn bounds on every axis. For example, bounds of 200x100x0 give 350x250x150. Balloons are
	/// then handed back to NGUI auto-resizing.
	/// </summary>
	public void AdaptCollider() {
		if (type == AssetType.Element || (type == AssetType.Balloon && !assetUITex.autoResizeBoxCollider)) {
			assetUITex.autoResizeBoxCollider = false;
			Vector3 size = assetUITex.CalculateBounds().size + (Vector3.one * 150f);
			// The collider is written only when its squared length differs from the target.
			if (coll.size.sqrMagnitude < size.sqrMagnitude || coll.size.sqrMagnitude > size.sqrMagnitude) {
				coll.size = size;
			}
		}
		
		if (type == AssetType.Balloon) {
			assetUITex.autoResizeBoxCollider = true;
		}
	}
	
	#region Scene management
	
	/// <summary>
	/// Copies placement and size from a data object, usually one made by GetClone, then reloads the
	/// texture by name. Paths use the lowercased type plus "s_full" or "s", so a Balloon named n
	/// loads "balloons_full/n".
	/// </summary>
	public void Setup(SCAsset assetData) {
		type = assetData.type;
		
		transform.localScale = Vector3.one;
		transform.position = assetData.position;
		transform.rotation = assetData.rotation;
		
		if (panel == null) {
			panel = GetComponent<UIPanel>();
		}
		
		panel.depth = assetData.depth;
		
		imageName = assetData.imageName;
		assetUITex = GetComponent<UITexture>();
		
		// With no source texture, the flip comes from isFlipped, and a negative uv width mirrors
		// the image. Otherwise the source uvRect is copied further down.
		if (assetData.assetUITex == null) {
			float direction = assetData.isFlipped ? -1 : 1;
			assetUITex.uvRect = new Rect(0, 0, direction, 1);
			
		}
		
		if (assetUITex.mainTexture == null) {
			string largePath = type.ToString().ToLower() + "s_full" + "/" + imageName;	
			assetUITex.mainTexture = Resources.Load(largePath) as Texture;
		}
		
		
		
		// This checks this component's own width, not the source's. The small texture's native
		// size is set while the aspect is Free; switching to BasedOnHeight then locks that ratio.
		// A 200x100 texture given height 100 therefore ends up 200 wide.
		if (width < 0) {
			string smallPath = type.ToString().ToLower() + "s" + "/" + imageName;
			Texture tex = Resources.Load(smallPath) as Texture;
			assetUITex.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			assetUITex.height = tex.height;
			assetUITex.width = tex.width;
			assetUITex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			
			assetUITex.height = height = assetData.height;
			width = assetUITex.width;
		}
		else {
			assetUITex.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			assetUITex.height = height = assetData.height;
			// Balloons are forced square, using the stored height for both sides.
			assetUITex.width = width = type == AssetType.Balloon ? assetData.height : assetData.width;
			assetUITex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		}
	
		assetUITex.autoResizeBoxCollider = true;
		if (assetData.assetUITex != null) {
			assetUITex.uvRect = assetData.assetUITex.uvRect;
		}
		
		if (inputText != null) {
			if (StoryEditor.instance.playerMode) {
				inputText.characterLimit = 0;
			}
			inputText.value = assetData.balloonText;
		}
		
		// ddi must be assigned here, because it is used without a null check.
		ddi.enabled = !editor.playerMode;
		if (ddi.enabled) {
			ddi.cloneOnDrag = false;
			ddi.restriction = UIDragDropItem.Restriction.None;
		}
		
		if (type == AssetType.Balloon) {
			if (balloon_UIL == null) {
				balloon_UIL = GetComponentInChildren<UILabel>();
			}
			assetUITex.SetAnchor(balloon_UIL.gameObject, -79, -80, 79, 80);
		}
		
	}
	
	#endregion Scene management
	
	#region UI flags showing/hiding
	
	public void EnableEditButtons() {
		// Only objects tagged "Character" turn multi-touch on. HideEditButtons turns it off for
		// the whole app.
		if (tag == "Character") {
			Input.multiTouchEnabled = true;	
			KeychainWrapper.Log("Multi-touch ENABLED " + Input.multiTouchEnabled);
		}
		
		if (removeButton != null) {
			removeButton.GetComponent<BoxCollider>().enabled = true;	
		}
		
		if (flipButton != null) {
			flipButton.GetComponent<BoxCollider>().enabled = true;	
		}
		
	}
	
	public void ShowRemoveButton() {
		// Only a sticker placed on the page is selected in the editor; a picker item adds and the player talks.
		if (editor.playerMode || ddi.cloneOnDrag) {
			return;
		}
		if (removeButton != null) {
			removeButton.SetActive(true);
		}
		if (resizeBox != null) {
			resizeBox.SetActive(true);
		}
		if (flipButton != null) {
			flipButton.SetActive(true);
		}
		if (scaleButtons != null) {
			foreach (GameObject go in scaleButtons) {
				go.SetActive(true);	
			}
		}
		
		EnableEditButtons();
		AdaptCollider();
	}
	
	/// <summary>
	/// Outside a parent named "grid" (in any letter case), the collider shrinks back to the bare
	/// texture bounds. This undoes the padding added by AdaptCollider.
	/// </summary>
	public void HideEditButtons() {
		Input.multiTouchEnabled = false;	
		KeychainWrapper.Log("Multi-touch DISABLED " + Input.multiTouchEnabled);
		
		if (transform.parent != null && transform.parent.name.ToLower() != "grid") {
			coll.size = assetUITex.CalculateBounds().size;
		}
		
		
		
		if (removeButton != null) {
			removeButton.SetActive(false);
		}
		
		if (resizeBox != null) {
			resizeBox.SetActive(false);
		}
		
		if (flipButton != null) {
			flipButton.SetActive(false);
		}
		
		if (scaleButtons != null) {
			foreach (GameObject go in scaleButtons) {
				go.SetActive(false);	
			}
		}
		
	}
	
	/// <summary>
	/// Moves only the edit controls and their children to the given layer. The asset's own layer is
	/// left as it is.
	/// </summary>
	public void ChangeUILayer(int layerInt) {
		if (removeButton != null) {
			SetLayerRecursively(removeButton, layerInt);
		}
		if (resizeBox != null) {
			SetLayerRecursively(resizeBox, layerInt);
		}
		if (flipButton != null) {
			SetLayerRecursively(flipButton, layerInt);
		}
		if (scaleButtons != null) {
			foreach (GameObject go in scaleButtons) {
				SetLayerRecursively(go, layerInt);
			}
		}
	}
	
	void SetLayerRecursively(GameObject go, int newLayer) {
		go.layer = newLayer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
	
	#endregion UI flags showing/hiding
	
	
	#region Buttons/touches
	
	public void Flip() {
		AudioSource.PlayClipAtPoint(editor.tapSound, Vector3.zero);
		
		UITexture utex = GetComponent<UITexture>();
		// Negating the uv width toggles the mirror, for example 1 to -1 and back. amIFlipped reads
		// the sign.
		utex.uvRect = new Rect(0, 0, utex.uvRect.width * -1, 1);
	}
		
	bool amIFlipped() {
		if (assetUITex.uvRect.width < 0) {
			return true;
		}
		
		return false;
	}
	
	public void Remove() {
		// Destroys the object at once rather than at frame end.
		DestroyImmediate(this.gameObject);
	}
	
	/// <summary>
	/// Must run before GetClone, which copies these fields rather than reading the transform.
	/// </summary>
	public void SaveState () {
		position = transform.position;
		rotation = transform.rotation;
		if (panel == null) {
			panel = GetComponent<UIPanel>();	
		}
		depth = panel.depth;
		
		isFlipped = amIFlipped();
		
		if (assetUITex == null) {
			assetUITex = GetComponent<UITexture>();	
		}
		// Setup reloads the texture by this name, so the texture's asset name must match its
		// Resources file.
		imageName = assetUITex.mainTexture.name;
		height = assetUITex.height;
		width = assetUITex.width;
		
		if (type == AssetType.Balloon) {
			if (balloon_UIL == null) {
				balloon_UIL = GetComponentInChildren<UILabel>();
			}
			balloonText = balloon_UIL.text;
		}
	}
	
	/// <summary>
	/// Only the flip state is read live. The texture reference is shared, so Setup can copy its
	/// uvRect.
	/// </summary>
	public SCAsset GetClone() {
		SCAsset temp = new SCAsset();
		temp.position = position;
		temp.rotation = rotation;
		temp.depth = depth;
		temp.isFlipped = amIFlipped();
		
		temp.assetUITex = assetUITex;
		temp.imageName  = assetUITex.mainTexture.name;
		temp.height = height;
		temp.width = width;
		
		temp.type = type;
		
		temp.balloonText = balloonText;
		
		return temp;
	}
	
	public void SetBackground() {
		StartCoroutine("LoadBackground");
	}
	
	IEnumerator LoadBackground() {
		Texture chosenBg = Resources.Load("backgrounds_full/" + assetUITex.mainTexture.name) as Texture;	
		// The full background is loaded first and swapped in only at the end of the frame.
		yield return new WaitForEndOfFrame();
		StoryEditor.instance.currBgTex.mainTexture = chosenBg;
	}
	
	
	public void EndTutorial() {
		if (!editor.playerMode && editor.guidedWizard) {
			editor.ProceedWithTutorialBtn();
		}
	}
	
	public void EndTutorialDrag(string assetTag) {
		if (!editor.playerMode && editor.guidedWizard) {
			editor.ProceedWithTutorial(assetTag);
		}
	}
	
	/// <summary>
	/// Acts only on picker items (cloneOnDrag), in the editor, while the sticker container holds
	/// fewer children than MAX_STICKERS_PER_PAGE.
	/// </summary>
	public void AddIntoScene() {
		bool canAddSticker = editor.stickerContainer.transform.childCount < StoryEditor.instance.MAX_STICKERS_PER_PAGE;
		if (!editor.playerMode && canAddSticker && ddi.cloneOnDrag) {
			
			AudioSource.PlayClipAtPoint(editor.anchorSound, Vector3.zero, 0.6f);
			
			editor.LoadIntoScene(this, new Vector2(300, 0), 100);
			editor.HideAssetButtons();
		}
	}
	
	#endregion Buttons/touches
	
		
	/// <summary>
	/// Turns a copied picker item into a freely dragged sticker. For a balloon, it also re-enables
	/// text input and the label and anchors the texture to the input object.
	/// </summary>
	public void EnableStickerability() {
			ddi.cloneOnDrag = false;
			ddi.restriction = UIDragDropItem.Restriction.None;
			
			if (GetComponent<SCAsset>().type == SCAsset.AssetType.Balloon) {
				UITexture bkTex = GetComponent<UITexture>();	
				UIInput myInput = transform.GetComponentInChildren<UIInput>();
				myInput.enabled = true;
				
				if (balloon_UIL == null) {
					balloon_UIL = GetComponentInChildren<UILabel>();
				}
				balloon_UIL.enabled = true;
				
				bkTex.SetAnchor(myInput.gameObject, -79, -80, 79, 80);
				
				
			}
			
			gameObject.layer = LayerMask.NameToLayer("ResizableSticker");
	}
	
	public void Talk() {
		if (editor.playerMode) {
			switch(type) {
			case AssetType.Element:
				talkAS = editor.GetComponent<AudioSource>();
				talkAS.clip = editor.elementSound;
				break;
			case AssetType.Balloon:
				talkAS = editor.GetComponent<AudioSource>();
				talkAS.clip = editor.balloonSound;
				break;
			}
			
			// Talk is ignored while a talk or fade animation runs, or while the editor's shared
			// audio source is still playing.
			if (!isAnimating && !talkAS.isPlaying) {
				isAnimating = true;
				
				if (talkAS != null) {
					talkAS.Play();
				}
				
				if (type == AssetType.Element) {
					StartCoroutine("SwingAnimation");
				} else if (type == AssetType.Balloon) {
					StartCoroutine("PopupAnimation");
				}
			}
		}
	}
	
	/// <summary>
	/// Shakes the object around the z axis for the clip's length, then clears isAnimating so Talk
	/// can fire again.
	/// </summary>
	IEnumerator SwingAnimation() {
		float duration = talkAS.clip.length;
		
		iTween.ShakeRotation(gameObject, Vector3.forward * 21f, duration);
		
		yield return new WaitForSeconds(duration);
		
		isAnimating = false;
	}
	
	IEnumerator PopupAnimation() {
		float duration = talkAS.clip.length;
		
		iTween.PunchScale(gameObject, Vector3.one * 1.121f, duration);
		
		yield return new WaitForSeconds(duration);
		
		isAnimating = false;
	}
	
	public void FadeAsset(float duration, int dir) {
		StartCoroutine(FadeAnimation(duration, dir));
	}
	
	/// <summary>
	/// A dir of 1 fades in from 0 to 1, and any other value fades out. isAnimating blocks Talk for
	/// the whole duration.
	/// </summary>
	IEnumerator FadeAnimation(float duration, int dir) {
		isAnimating = true;
		
		if (dir == 1) {
			ta.from = 0f;
			ta.to = 1f;
		} else {
			ta.from = 1f;
			ta.to = 0f;	
		}
		
		ta.duration = duration;
		ta.ResetToBeginning();
		ta.PlayForward();
		
		yield return new WaitForSeconds(duration);
		isAnimating = false;
	}

}
