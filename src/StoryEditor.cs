/*
 * Builds a story page by page from drag-and-drop stickers (elements and balloons) laid over a
 * background, and also plays saved stories back in a player mode. storyPages holds one list of
 * SCAsset snapshots per page, and currentPage indexes both that list and the live sticker board.
 * SaveCurrentPage copies the board into storyPages, and LoadPage rebuilds the board from it. Page
 * commands run as coroutines that save the current page before they move, and saving page 0 first
 * renders a cover screenshot. SaveStory writes every page to one XML file plus a PNG cover, and
 * LoadStory parses that file back into storyPages before showing the first page. A guided tutorial
 * walks through the toolbar buttons one step at a time, and ProceedWithTutorial calls move it on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Xml;
using System.IO;


public class StoryEditor : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake, so it refers to the most recently awakened editor, and it is
    /// reachable statically while the scene runs.
    /// </summary>
    public static StoryEditor instance = null;

	#region PROPERTIES
	// Stories Path
    private string storiesXmlPath = string.Empty;
    string editorPath = string.Empty;

	// Modes
    public bool debugMode = false;
	public Popup popup;
	
	/// <summary>
	/// When true, Start disables every tutorial button but the first and starts the tutorial;
	/// LoadTutorial sets it back to false after the last step.
	/// </summary>
	public bool guidedWizard = false;
	
    private bool _playerMode = false;
    public bool playerMode {
        get { return this._playerMode; }
        set { this._playerMode = value; }
    }
    
    public bool _isEditable = true;
    /// <summary>
    /// Reading this outside player mode forces the backing field to false, and the value stays
    /// false until it is set again; Awake assigns playerMode before this so the getter sees the
    /// registry's mode.
    /// </summary>
    public bool isEditable {
        get {
            if(!this.playerMode) {
                this._isEditable = false;
            }
            return this._isEditable;
        }
        set {
            this._isEditable = value;
        }
    }

	SCAsset.AssetType tutorialType = SCAsset.AssetType.Balloon;
	
	// Touch
    public TweenPosition toolbarTp;
    public GameObject toggles;
    public TweenAlpha togglesOverlay;

	// Drag&Drop assets
    public GameObject elementsGrid;
    public GameObject backgroundsGrid;
    public GameObject balloonsGrid;
    public SCAsset elementPrefab;
    public SCAsset backgroundPrefab;
    public SCAsset balloonPrefab;
    public GameObject tapHandPrefab;

	public GameObject stickerContainer;

	// Backgrounds
    public SCAsset currentBackground;
    public UIToggle defaultBackgroundButton;
    public Texture2D defaultBg;

	// Pages button
    public UILabel pageCounter;
    public UILabel storyTitleLabel;
    public Transform editBtn;
    public Transform pagesToolBtn;
    public Transform prevPageBtn;
    public Transform nextPageBtn;

	// UI fading
    public TweenAlpha uiATween;

	public SCScreenMngr screenMngr;

	// Sound
    public AudioClip elementSound;
    public AudioClip balloonSound;
    public AudioClip anchorSound;
    public AudioClip tapSound;

    public UILabel popupB2C;

	/// <summary>
	/// tutorialBtns, tutorialAssContainer and tutorialTips share the tutorial step as index;
	/// LoadTutorial reads tutorialTips[step] and, for steps below 3, the first five children of
	/// tutorialAssContainer[step].
	/// </summary>
	public GameObject[] tutorialBtns;
	public Transform[] tutorialAssContainer;
	public string [] tutorialTips;
	/// <summary>
	/// Null means the story has not been saved or loaded in this session; SaveStory then builds a
	/// name from the current epoch seconds and reuses it on later saves.
	/// </summary>
	private string storyXmlFilename = null;
	
	// Backgrounds
    public UITexture currBgTex;
	public Texture2D storyCover;
	
	// state helpers
    private string coverName;
    /// <summary>
    /// Zero-based index into storyPages; the page counter shows it plus one.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// Set for the whole of ChangePage so PrevPage and NextPage ignore taps until the turn
    /// finishes.
    /// </summary>
    private bool turningPage = false;
    /// <summary>
    /// Rebuilt on each SaveCurrentPage call and inserted into storyPages, so no two pages share the
    /// same list.
    /// </summary>
    private List<SCAsset> currPageAssets;
    private GameObject wizHand;
    private int uiFadeInt = 0;
    private bool uiFadeCountingdown = false;

	private bool testSnapshot = false;

	/// <summary>
	/// Device sleep timeout read in Start before sleeping is disabled, put back in
	/// BackToContainerApp.
	/// </summary>
	private int mobileSleepTimer;

	public int MAX_STICKERS_PER_PAGE = 30;

	// states, model data
    public string storyTitle = string.Empty;
    public bool storyHasChanged = true;
    /// <summary>
    /// False only while LoadPage runs; ChangePage skips the turn when it finds this false.
    /// </summary>
    private bool pageIsLoaded = true;
    /// <summary>
    /// Each inner list is one page of SCAsset snapshots, not the live stickers; SaveCurrentPage
    /// puts the background entry first, then every sticker.
    /// </summary>
    public List<List<SCAsset>> storyPages = new List<List<SCAsset>>();

    /// <summary>
    /// Seconds for the player-mode fades; faded clones are destroyed slightly after this so the
    /// fade can finish first.
    /// </summary>
    private float transitionDuration = .25f;

    /// <summary>
    /// -1 means no tutorial step has started; LoadTutorial turns it into 0, and ProceedWithTutorial
    /// raises it when the tapped tag matches the current step's button.
    /// </summary>
    private int nextTutorialStep = -1;

    #endregion

	#region AWAKE/START/UPDATE
	/// <summary>
	/// Copies the mode flags from SCRegistry, which CreateNewStory and CreateNewGuided set just
	/// before they reload this scene.
	/// </summary>
	void Awake() {

        instance = this;
		
		// debugMode is forced off here, so the registry flags are always applied and the inspector
		// value has no effect.
		debugMode = false;
		if(!debugMode) {
	        playerMode = SCRegistry.playerMode;
	        guidedWizard = SCRegistry.guidedWizard;
	        isEditable = SCRegistry.isEditable;
		}
        
        this.storiesXmlPath = Registry.gamesXMLDir;
	}
	
    /// <summary>
    /// ResetStory has to run before AdaptUI and LoadStory, because it empties the pages and the
    /// board that those calls then fill.
    /// </summary>
    void Start() {
		
		this.mobileSleepTimer = Screen.sleepTimeout;
		// Keeps the screen awake while a story is edited or played; BackToContainerApp restores
		// the earlier timeout.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
        this.ResetStory();
        this.AdaptUI();
        if(this.playerMode) {
            this.storyXmlFilename = Registry.currGameXMLPath;
            this.LoadStory(this.storyXmlFilename);
        } else if (this.guidedWizard) {
			// DISABLE LIBRARY ELEMENTS
			for (int i = 1; i < this.tutorialBtns.Length; i++) {
				// Index 0 stays enabled; LoadTutorial enables each later button only when its own
				// step begins.
				this.tutorialBtns[i].GetComponent<UIButton>().isEnabled = false;
			}
			// nextTutorialStep is still -1 here, which LoadTutorial treats as step 0.
			this.ShowNextTip();
		}
    }
	
    /// <summary>
    /// In player mode, a touch that misses every Character- or Balloon-tagged collider brings the
    /// faded UI back, while touches on stickers leave it hidden.
    /// </summary>
    void Update() {
        if(this.playerMode && Input.touchCount >= 1) {
            // Only the first touch is tested, and RaycastAll checks every collider under it, so a
            // sticker behind another still counts as hit.
            RaycastHit[] allHits = Physics.RaycastAll(Camera.main.ScreenPointToRay((Vector3)Input.touches[0].position));
            bool stickerWasFound = false;
            foreach (RaycastHit hit in allHits) {
                if(hit.collider.gameObject.tag == "Character" || hit.collider.gameObject.tag == "Balloon") {
                    stickerWasFound = true;
                }
            }
            if(!stickerWasFound) {
                this.ShowUI();
            }
        }
        // Escape, which is also the Android back key, opens the back-to-container popup whenever a
        // popup is assigned.
        if(Input.GetKeyUp(KeyCode.Escape) && this.popup != null) {
            this.popup.ShowB2C();
        }
    }
	#endregion

    /// <summary>
    /// Plays the alpha tween backwards to fade the UI in, then restarts the fade-out timer unless
    /// screens[2] is active. The coroutine is stopped and started by its string name, which keeps a
    /// single timer running.
    /// </summary>
    private void ShowUI() {
        this.uiATween.enabled = true;
        this.uiATween.PlayReverse();
        StopCoroutine("RestartUIFade");
        if(!this.screenMngr.screens[2].activeSelf) {
            StartCoroutine("RestartUIFade");
        }
    }

    /// <summary>
    /// Fades the UI out three seconds after the last ShowUI; ShowUI stops this coroutine first to
    /// restart the countdown.
    /// </summary>
    private IEnumerator RestartUIFade() {
        this.uiFadeCountingdown = true;
        yield return new WaitForSeconds(3f);
        this.uiATween.PlayForward();
    }

    /// <summary>
    /// Sets the registry flags for a plain editing session and reloads the scene, so Awake reads
    /// them.
    /// </summary>
    public void CreateNewStory() {
		SCRegistry.playerMode = false;
		SCRegistry.guidedWizard = false;
		SCRegistry.isEditable = false;
		Application.LoadLevel("StoryEditor");
	}
	
	/// <summary>
	/// Same as CreateNewStory, but the reloaded scene starts the guided tutorial.
	/// </summary>
	public void CreateNewGuided() {
		SCRegistry.playerMode = false;
		SCRegistry.guidedWizard = true;
		SCRegistry.isEditable = false;
		Application.LoadLevel("StoryEditor");
	}

	#region INTO THE SCENE
	/// <summary>
	/// Rebuilds one saved page entry in the scene. A background entry swaps the background texture
	/// and syncs the background toggles. Any other entry is instantiated from the element prefab if
	/// it is an Element, and from the balloon prefab otherwise, and is then set up from the
	/// snapshot.
	/// </summary>
	public void LoadIntoScene(SCAsset asset) {
        GameObject copybg = null;
        SCAsset stickerprefab = null;

        if(asset.type == SCAsset.AssetType.Background) {
            // In player mode the old background is copied above everything, faded out and
            // destroyed just after the fade, which gives a cross-fade to the new texture.
            if(this.playerMode) {
                copybg = Instantiate(this.currBgTex.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                copybg.transform.parent = this.currBgTex.transform.parent;
                copybg.transform.localPosition = Vector2.zero;
                copybg.transform.localScale = Vector2.one;
                copybg.name = "CurrBg_CLONE";

                // The copy loses its button, collider and audio so it cannot react to input during
                // its fade.
                DestroyImmediate(copybg.GetComponent<UIButton>());
                DestroyImmediate(copybg.GetComponent<BoxCollider>());
                DestroyImmediate(copybg.GetComponent<AudioSource>());
                copybg.GetComponent<UIPanel>().depth += 1000;
                copybg.GetComponent<SCAsset>().FadeAsset(this.transitionDuration, -1);

                Destroy(copybg, this.transitionDuration + 0.01f);
            }
			// Image names containing "limbo" map to the default background; any other name loads
			// from Resources/backgrounds_full under the same name.
			if(asset.imageName.Contains("limbo")) {
				this.currBgTex.mainTexture = this.defaultBg;
			} else {
				string resPath = "backgrounds_full/" + asset.imageName;
				this.currBgTex.mainTexture = Resources.Load(resPath) as Texture2D;
			}

            // Turns on each toggle whose thumbnail texture name equals the asset's image name and
            // turns the rest off, so the toolbar marks the page's background.
            UIToggle[] bgToggles = this.backgroundsGrid.GetComponentsInChildren<UIToggle>();
            foreach (UIToggle toggle in bgToggles) {
                if(toggle.GetComponent<UITexture>().mainTexture.name == asset.imageName) {
                    toggle.value = true;
                } else {
                    toggle.value = false;
                }
            }
        } else {
            // elements and balloons
            if(asset.type == SCAsset.AssetType.Element) {
                stickerprefab = this.elementPrefab;
            } else {
                stickerprefab = this.balloonPrefab;
            }

            SCAsset levItm = Instantiate(stickerprefab, Vector3.zero, Quaternion.identity) as SCAsset;
            levItm.transform.parent = this.stickerContainer.transform;
            levItm.Setup(asset);
            // A placed sticker is not inside a scroll view, so its drag-scroll component is
            // switched off while its button is enabled.
            levItm.GetComponent<UIDragScrollView>().enabled = false;
            levItm.GetComponent<UIButton>().enabled = true;

            if(this.playerMode) {
                levItm.FadeAsset(this.transitionDuration, 1);
            }
        }
    }

    /// <summary>
    /// Forwards an empty text, which makes an ordinary editable sticker.
    /// </summary>
    public void LoadIntoScene(SCAsset sticker, Vector3 pos, int depth) {
        this.LoadIntoScene(sticker, pos, depth, string.Empty);
    }

    /// <summary>
    /// Creates a live sticker from a toolbar thumbnail placed at pos. The clone gets the full-size
    /// texture for its type, is sized from the thumbnail's texture, is raised above the other
    /// stickers and is parented to the board. A non-empty balloonText other than the marker string
    /// below turns it into a tip balloon that shows the text and takes no input; any other text
    /// makes an editable sticker.
    /// </summary>
    public void LoadIntoScene(SCAsset sticker, Vector3 pos, int depth, string balloonText) {

        SCAsset levItem = Instantiate(sticker, Vector3.zero, Quaternion.identity) as SCAsset;
        UITexture levItemTex = levItem.GetComponent<UITexture>();
        UIPanel levItemPanel = levItem.GetComponent<UIPanel>();

		// The marker string makes the clone start transparent with its alpha tween enabled; the
		// tip-balloon branch below also excludes it.
		if (balloonText == "###!!!######!!!###") {
			levItemPanel.alpha = 0;
			levItem.GetComponent<TweenAlpha>().enabled = true;
		}

        // Size is read from the thumbnail's texture before the clone's texture is swapped for the
        // full-size one.
        int ph = sticker.assetUITex.mainTexture.height;
        int pw = sticker.assetUITex.mainTexture.width;
        string levItemTexName = levItemTex.mainTexture.name;

        if(levItem.type == SCAsset.AssetType.Element) {
            levItemTex.mainTexture = Resources.Load("elements_full/" + levItemTexName) as Texture;
        } else if(levItem.type == SCAsset.AssetType.Balloon) {
            levItemTex.mainTexture = Resources.Load("balloons_full/" + levItemTexName) as Texture;
        }

        // Aspect is set to Free so width and height take the raw pixel size separately, then
        // locked to height for the scaling that follows.
        levItemTex.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        levItemTex.height = levItem.height = ph;
        levItemTex.width = levItem.width = pw;
        levItemTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        // Height becomes a fifth of the source, kept between 100 and 30% of screen height; for
        // example, a 1000-pixel-tall texture on a 1080 screen gives 200, and a 300-pixel one gives
        // 60, raised to 100.
        levItemTex.height = (int)Mathf.Clamp(levItemTex.height * .2f, 100, Screen.height * .3f);
        // If that makes it wider than a quarter of the screen, width is clamped to between 200 and
        // that quarter, with height following; for example, on a 1920-wide screen the width is
        // capped at 480.
        if(levItemTex.width >= Screen.width * .25f) {
            levItemTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            levItemTex.width = (int)Mathf.Clamp(levItemTex.width, 200, Screen.width * .25f);
            levItemTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        }

        // The clone is not yet a child of the board, so SortAssetDepth does not count it and gives
        // it a depth one above every existing sticker.
        this.SortAssetDepth(levItem.gameObject);

        levItem.transform.parent = this.stickerContainer.transform;
        // Scale and position are set after parenting, because they are local to the board.
        levItem.transform.localScale = Vector3.one;
        levItem.transform.localPosition = pos;

        if(balloonText != string.Empty && balloonText != "###!!!######!!!###") {
            levItem.name = "Tip_Balloon";
            levItemTex.GetComponent<TweenAlpha>().PlayForward();
            levItem.GetComponent<BoxCollider>().enabled = false;
            // Puts the tip balloon one depth below the top slot that SortAssetDepth gave it.
            levItemPanel.depth--;
            if(levItem.balloon_UIL == null) {
                levItem.balloon_UIL = levItem.GetComponentInChildren<UILabel>();
            }
            UILabel levItemText = levItem.GetComponentInChildren<UILabel>();
            levItemText.width = 180;
            levItemText.maxLineCount = 4;
            levItemText.enabled = true;
            levItemText.text = balloonText;
            // Anchors the texture around the label with fixed margins, so the balloon follows the
            // label's size.
            levItemTex.SetAnchor(levItemText.gameObject, -79, -80, 79, 80);
        } else {
            // Enables dragging, sticker behaviour, the remove button and a fitted collider, so the
            // new sticker can be edited at once.
            levItem.ddi.enabled = true;
            levItem.EnableStickerability();
            levItem.ShowRemoveButton();
            levItem.AdaptCollider();
        }
    }
	#endregion

    /// <summary>
    /// Fills the three toolbar grids, then resets their scroll views and grid layouts so the new
    /// children are laid out from the start. Element and balloon thumbnails clone on drag, which
    /// leaves the toolbar item in place when it is dragged out.
    /// </summary>
    private void LoadDraggableAssets() {
        Load("elements");
        Load("backgrounds");
		Load("balloons");
		Load("balloons");

        this.elementsGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        this.elementsGrid.GetComponent<UIGrid>().Reposition();
        this.backgroundsGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        this.backgroundsGrid.GetComponent<UIGrid>().Reposition();
        this.balloonsGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        this.balloonsGrid.GetComponent<UIGrid>().Reposition();

        foreach (Transform obj in this.elementsGrid.transform) {
            UIButton btn = obj.GetComponent<UIButton>();
            if(btn != null) {
                btn.enabled = true;
            }
            UIDragDropItem ddi = obj.GetComponent<UIDragDropItem>();
            if(ddi != null) {
                ddi.cloneOnDrag = true;
            }
        }

        foreach (Transform obj in this.balloonsGrid.transform) {
            UIButton btn = obj.GetComponent<UIButton>();
            if(btn != null) {
                btn.enabled = true;
            }
            UIDragDropItem ddi = obj.GetComponent<UIDragDropItem>();
            if(ddi != null) {
                ddi.cloneOnDrag = true;
            }
        }
    }
    /// <summary>
    /// Instantiates one thumbnail under the matching grid for each object found in
    /// Resources/assetType. For balloons, once the grid holds six or more children, each further
    /// thumbnail is mirrored, and the call returns after five mirrored ones.
    /// </summary>
    private void Load(string assetType) {
        List<Texture2D> levItms = new List<Texture2D>();
        GameObject parentItem = null;

        // Objects that are not textures become null through the cast below, yet still get a
        // thumbnail, named "null".
        UnityEngine.Object[] budlesItms = Resources.LoadAll(assetType);

        foreach(UnityEngine.Object item in budlesItms){
            levItms.Add(item as Texture2D);
        }

        int remap = 0;
        bool shouldRemap = false;

        foreach (Texture2D item in levItms) {
            if(shouldRemap && remap == 5 ) {
                return;
            }

            SCAsset prefab = null;

            switch(assetType) {
                case "backgrounds" :
                    prefab = this.backgroundPrefab;
                    parentItem = this.backgroundsGrid;
                    break;
                case "elements" :
                    prefab = this.elementPrefab;
                    parentItem = this.elementsGrid;
                    break;
                case "balloons" :
                    prefab = this.balloonPrefab;
                    parentItem = this.balloonsGrid;
                    if(parentItem.transform.childCount >= 6) {
                        shouldRemap = true;
                    }
                    break;
                default:
                    parentItem = new GameObject();
                    break;
            }

            SCAsset levItm = Instantiate(prefab, Vector3.zero, Quaternion.identity) as SCAsset;
            levItm.gameObject.layer = 5;
            levItm.transform.parent = parentItem.transform;
            levItm.transform.localScale = Vector3.one;
            levItm.transform.localPosition = Vector3.zero;

            UITexture levItmTex = levItm.GetComponent<UITexture>();

            if(item != null) {
                levItmTex.mainTexture = item;
                levItmTex.height = item.height;
                levItmTex.width = item.width;
            }
            levItm.gameObject.name = (item != null) ? item.name : "null";
            // Height is fixed at 86 and width follows the aspect; if that is wider than 160, width
            // is set to 150 and height follows instead. For example, a 400x200 texture becomes
            // 172x86, then 150x75.
            levItmTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            levItmTex.height = 86;
            if(levItmTex.width > 160) {
                levItmTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                levItmTex.width = 150;
            }

            // A UV rect with negative width flips the image horizontally, and counts toward the
            // limit of five.
            if(shouldRemap) {
                remap++;
                levItmTex.uvRect = new Rect(0, -.02f, -1, 1);
            }
        }
    }

    #region TUTORIAL
    /// <summary>
    /// Starts LoadTutorial for whatever step nextTutorialStep now holds.
    /// </summary>
    private void ShowNextTip() {
		KeychainWrapper.Log("ShowNextTip!");
        StopCoroutine ("LoadTutorial");
        StartCoroutine (this.LoadTutorial());
    }
    
    /// <summary>
    /// Runs one tutorial step: a tip balloon with the step's localized text and an animated hand on
    /// the step's toolbar button. It waits until the toolbar has opened and that button's toggle is
    /// on, then, for steps 0 to 2, adds a second hand that moves across the asset list. It waits
    /// until nextTutorialStep passes this step, removes its objects and starts the next step; once
    /// the step reaches the button count the tutorial ends.
    /// </summary>
    private IEnumerator LoadTutorial() {
        if(this.nextTutorialStep < tutorialBtns.Length) {
			#region INTRO
            KeychainWrapper.Log("Tutorial 0");
            int currTutorialStep = this.nextTutorialStep;
			if (currTutorialStep < 0) {
				currTutorialStep = this.nextTutorialStep = 0;
			}
			// The inverse of the UI Root scale converts to NGUI local units, so the hand below
			// gets a size that does not depend on screen resolution.
			float nGuiK = 1.0f/GameObject.Find("UI Root").GetComponent<UIRoot>().transform.localScale.x;
			
            this.tutorialBtns[currTutorialStep].GetComponent<UIButton>().isEnabled = true;
			
			// Load box and Show box
			GameObject introBox = Instantiate(this.balloonsGrid.transform.GetChild(5).gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			// The tip balloon is a copy of the sixth balloon thumbnail. Its collider, drag, input,
			// button and SCAsset parts are removed so it only displays text.
			introBox.name = "##TIP_BALLOON##";
			introBox.transform.parent = this.stickerContainer.transform;
			introBox.transform.localScale = Vector2.one;
			introBox.transform.localPosition = new Vector2(400, 250);
			// Depth 10000 keeps the tip above every sticker, and its alpha tween fades it in.
			introBox.GetComponent<UIPanel>().depth = 10000;
			introBox.GetComponentInChildren<UILabel>().text = LocalizationService.GetString(this.tutorialTips[currTutorialStep], false);
            Destroy(introBox.GetComponent<BoxCollider>());
			Destroy(introBox.GetComponent<UIDragDropItem>());
			Destroy(introBox.GetComponent<SCAsset>());
			Destroy(introBox.GetComponentInChildren<UIInput>());
			Destroy(introBox.GetComponent<UIDragScrollView>());
			Destroy(introBox.GetComponent<UIButton>());
			introBox.GetComponent<UITexture>().SetAnchor(introBox.GetComponentInChildren<UILabel>().gameObject, -70, -70, 70, 70);
			introBox.GetComponent<TweenAlpha>().PlayForward();
			
			// Load hand and Show hand
			GameObject tipHand = Instantiate(this.tapHandPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			// The hand is parented to the step's button, so it moves with the toolbar.
			tipHand.transform.parent = this.tutorialBtns[currTutorialStep].transform;
			tipHand.name = "HAND_TIP";
			tipHand.transform.localPosition = new Vector2(400, 150);
			tipHand.transform.localScale = Vector2.one * (nGuiK/8);
			// On step 3 the hand is mirrored and placed at a different offset from the button.
			if (currTutorialStep == 3) {
				tipHand.transform.GetChild(0).localScale = new Vector2(-1, 1);
				tipHand.transform.localPosition = new Vector2(180, 112);
			}
			tipHand.AddComponent<UIPanel>().depth = 10000;
			tipHand.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Overlay";
			// Removing DestroyOnFirstTap keeps the hand alive through taps; this coroutine
			// destroys it when the step ends.
			Destroy(tipHand.GetComponentInChildren<DestroyOnFirstTap>());
			Animator handAnimator = tipHand.GetComponentInChildren<Animator>();
			handAnimator.Play("tap");
			#endregion

			#region TUTORIAL LOGIC
			// DETECT current ToggleButton selected index
			KeychainWrapper.Log("Tutorial 1");
			// Waits until the toolbar tween rests at its to value and the step's toggle is
			// selected; buttons without a UIToggle skip this wait.
			UIToggle targetToggle = this.tutorialBtns[currTutorialStep].GetComponent<UIToggle>();
			if(targetToggle != null) {
				while(this.toolbarTp.value != this.toolbarTp.to || !targetToggle.value) {
					yield return new WaitForEndOfFrame();
				}
			} 

			// IF ANIMATION LOOK FOR TOOLBAR TWEEN-POSITION [BALLOONS, BACKGOUNDS, ELEMENTS]
			KeychainWrapper.Log("Tutorial 2");
			GameObject tipHandClone = null;
			// Only the three asset steps get a second hand that shows which assets to pick.
			if (currTutorialStep < 3) {
				tipHandClone = Instantiate(tipHand, Vector3.zero, Quaternion.identity) as GameObject;
				tipHandClone.name = "HAND_TIP_SCROLLVIEW";
				tipHandClone.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Overlay";
				Destroy(tipHandClone.GetComponentInChildren<DestroyOnFirstTap>());
				Animator cHandAnimator = tipHandClone.GetComponentInChildren<Animator>();
				cHandAnimator.Play("tap");


				StartCoroutine(this.SwapBetweenAssets(currTutorialStep, tipHandClone, cHandAnimator));
			}
			
			KeychainWrapper.Log("Tutorial 3");
			// Checks every frame until ProceedWithTutorial moves the step on. For steps 0 to 2,
			// only one hand shows at a time: the clone while the toolbar is away from its from
			// position, and the button hand otherwise.
			while(currTutorialStep >= this.nextTutorialStep) {
				yield return new WaitForEndOfFrame();
				if (currTutorialStep < 3) {
					if(this.toolbarTp.value != this.toolbarTp.from) {
						tipHandClone.transform.localScale = Vector2.one * 45;
						tipHand.transform.localScale = Vector2.zero;
					} else {
						tipHand.transform.localScale = Vector2.one * 45;
						tipHandClone.transform.localScale = Vector2.zero;
					}
				}
			}
			#endregion
			// DestroyImmediate removes the objects before the next step creates its own.
			DestroyImmediate (tipHand);
			if (tipHandClone != null) {
				DestroyImmediate (tipHandClone);
			}
			DestroyImmediate (introBox);
			// Starts the next step; the check at the top then ends the tutorial once the step
			// reaches the button count.
			if (this.nextTutorialStep <= this.tutorialTips.Length) {
				this.ShowNextTip();
			}
        } else {
			// Past the last button: guided mode ends and the step resets to -1.
			KeychainWrapper.Log("EEEEEEEEND Tutorial 3");
			this.guidedWizard = false;
			this.nextTutorialStep = -1;
		}
    }
    
	/// <summary>
	/// Moves the given hand across the first five children of the step's asset container until the
	/// step advances. Each stop takes a quarter-second move plus the rest of the current animation.
	/// Step 0 plays tap every round; other steps alternate a round of taps with a round of swipes,
	/// each with its own x offset.
	/// </summary>
	private IEnumerator SwapBetweenAssets(int currTutorialStep, GameObject tipHand, Animator handAnimator) {
		int nElemToTap = 5;
		Transform[] assetsToChoose = new Transform[nElemToTap];
		for (int i = 0; i < nElemToTap; i++) {
			assetsToChoose[i] = tutorialAssContainer[currTutorialStep].transform.GetChild(i);
		}
		
		bool tapping = true;
		while(currTutorialStep >= this.nextTutorialStep) {
			float swapTime = .25f;
			float tapDuration = 0;
			float swipeDuration = 0;
			float currAnimDuration = 0;
			string animStateName = string.Empty;
			for (int i = 0; i < nElemToTap; i++) {
				if (tipHand != null) {

					// The hand is reparented to the assets' container, and the move targets an
					// offset from each asset's world position.
					tipHand.transform.parent = assetsToChoose[i].parent;
					Vector3 newPos = Vector2.zero;
					handAnimator.StopPlayback();
					if (tapping) {
						handAnimator.Play("tap");
						newPos = new Vector2(assetsToChoose[i].position.x + 1.111198f, assetsToChoose[i].position.y + 0.4167f);
					} else {
						if (currTutorialStep != 0) {
							handAnimator.Play("swipe_up 0");
							newPos = new Vector2(assetsToChoose[i].position.x + 0.7361763f, assetsToChoose[i].position.y + 0.4167f);
						}
					}
					
					iTween.MoveTo(tipHand, newPos, swapTime);
					
					yield return new WaitForSeconds(swapTime);
				} else {
					// Stops once the hand has been destroyed, which LoadTutorial does when the
					// step ends.
					StopCoroutine("SwapBetweenAssets");
					break;
				}
				
				if (handAnimator != null) {
					// Waits for the state length minus the move time; for example, a one-second
					// clip gives a 0.25 s move and then a 0.75 s wait.
					currAnimDuration = handAnimator.GetCurrentAnimatorStateInfo(0).length - swapTime;
				}
				yield return new WaitForSeconds(currAnimDuration);
			}
			// Step 0 keeps tapping; other steps flip between tap and swipe rounds.
			tapping = (currTutorialStep == 0) ? true : !tapping;
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Advances the tutorial when the pressed button's tag matches, ignoring case, the tag of the
	/// current step's button. While guidedWizard is true, nextTutorialStep must be a valid index
	/// into tutorialBtns.
	/// </summary>
	public void ProceedWithTutorialBtn() {
		KeychainWrapper.Log ("ProceedWithTutorialBtn guided?" + this.guidedWizard);
		if (this.guidedWizard)
			KeychainWrapper.Log ("_" + UIButton.current.tag.ToLower() + " VS. " + this.tutorialBtns[this.nextTutorialStep].tag.ToLower());
		
		if(this.guidedWizard && UIButton.current.tag.ToLower() == this.tutorialBtns[this.nextTutorialStep].tag.ToLower()) {
			KeychainWrapper.Log (UIButton.current + ": ProceedWithTutorial()+++++++++++++");
			this.nextTutorialStep++;
		}
	}
	
	/// <summary>
	/// Same check as ProceedWithTutorialBtn, but with a tag given by the caller instead of the
	/// pressed button.
	/// </summary>
	public void ProceedWithTutorial(string assetTag) {
		KeychainWrapper.Log ("ProceedWithTutorialBtn guided?" + this.guidedWizard);
		if (this.guidedWizard)
			KeychainWrapper.Log ("_" + assetTag.ToLower() + " vs. " + this.tutorialBtns[this.nextTutorialStep].tag.ToLower());
		
        if(this.guidedWizard && assetTag.ToLower() == this.tutorialBtns[this.nextTutorialStep].tag.ToLower()) {
			KeychainWrapper.Log (assetTag + ": ProceedWithTutorial()+++++++++");
			this.nextTutorialStep++;
        }
    }
    #endregion
	
    /// <summary>
    /// Gives lastAsset a panel depth one above the highest depth among the board's stickers, and
    /// renames every sticker to its depth padded with zeros to six digits. For example, depths 3
    /// and 12 are named 000003 and 000012, and lastAsset gets 13 and the name 000013. Every child
    /// of the board needs a UIPanel.
    /// </summary>
    public void SortAssetDepth(GameObject lastAsset) {
        int higher_d = 0;

        foreach (Transform sticker in this.stickerContainer.transform) {
            int sorting_d = sticker.GetComponent<UIPanel>().depth;
            if(sorting_d > higher_d) {
                higher_d = sorting_d;
            }
            sticker.name = ("000000").Substring(0, 6 - sorting_d.ToString().Length) + sorting_d;
        }

        lastAsset.GetComponent<UIPanel>().depth = higher_d = higher_d + 1;
        lastAsset.name = ("000000").Substring(0, 6 - higher_d.ToString().Length) + higher_d;
    }
    
    #region STORY & PAGES CONTROL
    // STORY SAVE
    private void SaveCurrentPage() {
		StartCoroutine(this.SaveCurrentPage(false));
	}
	
    /// <summary>
    /// Snapshots the board into storyPages[currentPage]: the background first, then a clone of each
    /// sticker. With update true, an existing page at that index is replaced; otherwise the
    /// snapshot is inserted and later pages shift up. On page 0 it first waits for the cover
    /// screenshot.
    /// </summary>
    public IEnumerator SaveCurrentPage(bool update) {
	
		if (currentPage == 0) {
			KeychainWrapper.Log ("SaveCurrentPage: current = " + currentPage + " and storyCover is " + (storyCover == null ? "[null]":"valid"));
			yield return StartCoroutine(TakeCoverScreenshotCoroutine());
		}

        currPageAssets = new List<SCAsset>();

        // The background entry carries only its type and image name, taken from currentBackground
        // and the displayed texture.
        SCAsset currBg = new SCAsset();
        currBg.type = this.currentBackground.type;
        currBg.imageName = this.currBgTex.mainTexture.name;
        currPageAssets.Add(currBg);

		// SaveState runs before GetClone, so each clone is taken after its sticker has recorded
		// its state.
		foreach (SCAsset asset in stickerContainer.GetComponentsInChildren<SCAsset>()) {
            
			asset.SaveState();
            currPageAssets.Add(asset.GetClone());
        }

        // When currentPage equals the page count there is nothing to replace, so even an update
        // becomes an insert at the end.
        if(this.currentPage < storyPages.Count && update) {
            this.storyPages.RemoveAt(this.currentPage);
        }

        this.storyPages.Insert(this.currentPage, currPageAssets);
		
        string opType = (update) ? "UPDATE# " : "INSERT# ";
        KeychainWrapper.Log (opType + "PAGE " + currentPage + " SAVED! > assets no. @ storyPages[current] = " + currPageAssets.Count);
    }
	
	private void TakeCoverScreenshot() {
		StartCoroutine(TakeCoverScreenshotCoroutine());
	}
	/// <summary>
	/// Renders the main camera once into a screen-sized render texture and keeps a centred 4:3 crop
	/// in storyCover for SaveStoryCover. Edit buttons are hidden and a frame is waited first, so
	/// they are not in the render. The camera's culling mask and target change only for this render
	/// and are set back afterwards.
	/// </summary>
	private IEnumerator TakeCoverScreenshotCoroutine() {
        KeychainWrapper.Log("[+++] TakeCoverScreenshot".ToUpper());
		HideAssetButtons();
        yield return new WaitForEndOfFrame();
		
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        KeychainWrapper.Log("RenderTexture size: " + rt.width + "x" + rt.height);
		Camera.main.cullingMask = 4097;
		Camera.main.targetTexture = rt;
		RenderTexture.active = rt;
		Camera.main.Render();
		
		// The crop is as tall as the screen and 4:3 wide; on a 1920x1080 screen w is 1440, so 240
		// pixels are skipped on each side.
		int w = Screen.height*4/3;
		float wDiff = Screen.width - w;
		storyCover = new Texture2D(Screen.height*4/3, Screen.height, TextureFormat.RGB24, false);
		storyCover.ReadPixels(new Rect(wDiff/2, 0, w, Screen.height), 0, 0);
		storyCover.filterMode = FilterMode.Bilinear;
		storyCover.wrapMode = TextureWrapMode.Clamp;
        storyCover.mipMapBias = -1;
        KeychainWrapper.Log("StoryCover size: " + storyCover.width + "x" + storyCover.height);
		
		// Scaled to 512x386 before Apply uploads the pixels.
		TextureScale.Bilinear (storyCover, 512, 386);
        KeychainWrapper.Log("StoryCover RESIZED: " + storyCover.width + "x" + storyCover.height);
		storyCover.Apply();
        KeychainWrapper.Log("StoryCover CHANGES APPLIED!: ");
		Camera.main.cullingMask = 266273;
		Camera.main.targetTexture = null;
		RenderTexture.active = null;
		// The render texture is released after the camera and the active target are cleared.
		Destroy(rt);
		
		yield return null;
	}
	// STORY MAKING

    public void AddPage() {
        // Saves the current page in place, clears the board, moves to the next index and inserts
        // an empty page there, so the new page comes right after the current one even in
        // mid-story.
        StartCoroutine(this.AddPageCoroutine());
    }

    private IEnumerator AddPageCoroutine() {
        yield return StartCoroutine(this.SaveCurrentPage(true));
        this.Clear();
        this.currentPage++;
        // currentPage is now at least 1, so this save has no cover wait and finishes before the
        // counter updates below.
        this.SaveCurrentPage();
        this.UpdatePageCount();
        this.UpdatePagesButtons();
        // Selects the default background toggle in the toolbar, which matches the cleared board.
        this.defaultBackgroundButton.SetToggle(true);
    }
    public void DuplicatePage() {
        // Same as AddPage without clearing, so the inserted page is a copy of what is on screen.
        StartCoroutine(this.DuplicatePageCoroutine());
    }

    private IEnumerator DuplicatePageCoroutine() {
        yield return StartCoroutine(this.SaveCurrentPage(true));
        this.currentPage++;
        this.SaveCurrentPage();
        this.UpdatePageCount();
        this.UpdatePagesButtons();
    }

    public void RemovePage() {
        // Clears the board, removes the current page and shows the page that moved into its place,
        // or the previous one if the last page was removed; the page now shown is then saved back
        // in place.
        StartCoroutine(this.RemovePageCoroutine());
    }

    private IEnumerator RemovePageCoroutine() {
        KeychainWrapper.Log("RemovePage".ToUpper());
        this.Clear();
        if(this.storyPages.Count <= 0) {
            KeychainWrapper.Log("0 Pages: Do nothing");
        } else {
            KeychainWrapper.Log("Remove page @ " + currentPage);

            // A failed removal is only logged, and the page loading below still runs.
            try {
                this.storyPages.RemoveAt(this.currentPage);
            } catch {
                KeychainWrapper.Log("!!! CANNOT REMOVE @ " + this.currentPage);
            }

            if(this.currentPage < this.storyPages.Count) {
                KeychainWrapper.Log("Load NEXT as CURR page: " + currentPage);
            } else {
                this.currentPage--;
                // For example, removing the third of three pages leaves two; index 2 is out of
                // range, so the view steps back to index 1.
                this.currentPage = Mathf.Clamp(this.currentPage, 0, storyPages.Count - 1);
                KeychainWrapper.Log("Load PREVIOUS page: " + currentPage);
            }
            this.LoadPage(currentPage);
        }

        // The reloaded page is saved back in place only when pages remain.
        if(this.storyPages.Count > 0) {
            yield return StartCoroutine(this.SaveCurrentPage(true));
        } else {
            yield return null;
        }

        this.UpdatePageCount();
        this.UpdatePagesButtons();
    }

    public void EndStory() {
        // Saves the current page in place before the title input screen shows.
        StartCoroutine(this.EndStoryCoroutine());
    }

    private IEnumerator EndStoryCoroutine() {
        yield return StartCoroutine(this.SaveCurrentPage(true));
        this.screenMngr.ShowInputTitle();
    }

    /// <summary>
    /// Returns the editor to an empty, unsaved story; clearing storyXmlFilename makes the next
    /// SaveStory create a new file. BroadcastMessage reaches this object and its children, and
    /// gives no error if none handles ResetToggle.
    /// </summary>
    public void ResetStory() {
        this.SetStoryTitle(string.Empty);
        this.storyXmlFilename = null;
        this.storyPages = new List<List<SCAsset>>();
        this.Clear();
        this.BroadcastMessage("ResetToggle", SendMessageOptions.DontRequireReceiver);
        this.currPageAssets = new List<SCAsset>();
        this.currentPage = 0;
		this.tutorialType = SCAsset.AssetType.Balloon;
    }

	/// <summary>
	/// Keeps the field and the title input on screen in step.
	/// </summary>
	public void SetStoryTitle(string title) {
		this.storyTitle = title;
        this.screenMngr.titleInput.value = this.storyTitle;
	}

    #endregion

    #region PAGES BUTTONS

    /// <summary>
    /// Clamps the requested index into storyPages, clears the board and recreates each saved entry
    /// through LoadIntoScene. For example, with three pages, requests of -1 and 7 go to pages 0 and
    /// 2; with no pages the index is 0 and nothing loads.
    /// </summary>
    public void LoadPage(int pageNumberToGo) {
        this.pageIsLoaded = false;
		int clampTo = Mathf.Clamp (this.storyPages.Count - 1, 0, this.storyPages.Count);
        this.currentPage = Mathf.Clamp (pageNumberToGo, 0, clampTo);

		KeychainWrapper.Log("Load page at (" + pageNumberToGo + ") list[" + currentPage + "] of " + this.storyPages.Count + " storyPages");

        // In player mode the old stickers fade out over the new ones, except for -1, which
        // LoadFirstPage uses for an instant clear. The coroutine runs up to its first yield at
        // once, so it collects only the old stickers before the new ones are added below.
        if(this.playerMode && pageNumberToGo != -1) {
            StartCoroutine(this.WaitFadeAndClean());
        } else {
            this.CleanStickerBoard();
        }

        if(this.storyPages.Count > 0) {
            List<SCAsset> pageAssets = this.storyPages[this.currentPage];
            foreach (SCAsset asset in pageAssets) {
                this.LoadIntoScene(asset);
            }
        }
        this.UpdatePageCount();
        this.UpdatePagesButtons();
        this.pageIsLoaded = true;
    }

    public void LoadFirstPage() {
        // -1 clamps to page 0 and skips the fade, and the title label is shown on the first page.
        this.LoadPage(-1);
        this.storyTitleLabel.enabled = true;
    }

    public void PrevPage() {
        if(!this.turningPage) {
            StartCoroutine(this.ChangePage(false));
        }
    }
    public void NextPage() {
        if(!this.turningPage) {
            StartCoroutine(this.ChangePage(true));
        }
    }

    /// <summary>
    /// In edit mode the page is saved in place before moving. In player mode, going next from the
    /// last page shows the ending screen instead of turning, and the title label shows only on page
    /// 0. LoadPage clamps the new index, so a turn past either end stays in range.
    /// </summary>
    public IEnumerator ChangePage(bool goToNext) {
        this.turningPage = true;
        bool loadNewPage = true;
        if(this.pageIsLoaded) {
            if(!this.playerMode) {

                    yield return StartCoroutine(this.SaveCurrentPage(true));

            } else {
                if(goToNext) {
                    if(this.currentPage == this.storyPages.Count - 1) {
                        this.screenMngr.ShowPlayerEnding();
                        loadNewPage = false;
                    } else if(this.currentPage == 0) {
                        this.storyTitleLabel.enabled = false;
                    }
                } else {
                    if(this.currentPage == 1) {
                        this.storyTitleLabel.enabled = true;
                    }
                }
            }
            if(loadNewPage) {
                if(goToNext) {
                    this.currentPage++;
                } else {
                    this.currentPage--;
                }
                this.LoadPage(this.currentPage);
            }
        } else {
            yield return null;
        }
        this.turningPage = false;
    }
    #endregion

    #region CLEAN UP
    /// <summary>
    /// Lifts each current sticker 1000 depth levels up, fades it out and destroys it just after the
    /// fade, so the incoming page shows beneath them.
    /// </summary>
    private IEnumerator WaitFadeAndClean() {
        foreach (SCAsset childSticker in this.stickerContainer.GetComponentsInChildren<SCAsset>()) {
            if(childSticker.panel == null) {
                childSticker.panel = childSticker.GetComponent<UIPanel>();
            }

            childSticker.panel.depth += 1000;
            childSticker.FadeAsset(this.transitionDuration, -1);

            Destroy(childSticker.gameObject, this.transitionDuration + 0.05f);
        }
        yield return null;
    }

    /// <summary>
    /// Destroys every SCAsset object under the board at once, so a later load or snapshot sees an
    /// empty board; the ID check skips the container itself if it carries an SCAsset.
    /// </summary>
    public void CleanStickerBoard() {
        SCAsset[] stickers = this.stickerContainer.GetComponentsInChildren<SCAsset>();
        for (int i = 0; i < stickers.Length; i++) {
            if(stickers[i].gameObject.GetInstanceID() != this.stickerContainer.gameObject.GetInstanceID()) {
                DestroyImmediate(stickers[i].gameObject);
            }
        }
    }

    public void Clear() {
        // Resets the background texture only; currentBackground is left as it is.
        this.currBgTex.mainTexture = this.defaultBg;
        this.CleanStickerBoard();
    }
    #endregion
    
    #region UI AND TOOLS
    
    /// <summary>
    /// Switches a loaded story from playing to editing when allowed: player mode goes off, each
    /// sticker becomes freely draggable in place with its text input enabled, and AdaptUI rebuilds
    /// the toolbars.
    /// </summary>
    public void StartEditorMode() {
        if(this.isEditable) {

            this.playerMode = false;

            SCAsset[] stickers = this.stickerContainer.GetComponentsInChildren<SCAsset>();

            foreach (SCAsset sticker in stickers) {
                sticker.ddi.enabled = !this.playerMode;
                sticker.ddi.restriction = UIDragDropItem.Restriction.None;
                sticker.ddi.cloneOnDrag = false;

				if(sticker.inputText != null) {
                    sticker.inputText.enabled = true;
                }
            }
            this.AdaptUI();
        }
    }

    /// <summary>
    /// Shows or hides the editing tools and places the page arrows for the current mode. Player
    /// mode puts the arrows in the bottom corners and starts the UI fade timer. Edit mode puts them
    /// at mid-height on the sides, fills the asset toolbars and plays the overlay in.
    /// </summary>
    public void AdaptUI() {
        // toggles
		this.toggles.SetActive (!playerMode);
		this.togglesOverlay.gameObject.SetActive (!playerMode);

        // pages toolbar
        this.editBtn.gameObject.SetActive(this.isEditable);
		this.pagesToolBtn.gameObject.SetActive (!playerMode);
		this.pageCounter.transform.parent.gameObject.SetActive (!playerMode);
		
		UIAnchor prevPageAnchor = this.prevPageBtn.GetComponent<UIAnchor>();
		prevPageAnchor.enabled = true;
		// runOnlyOnce places each arrow a single time after its side and offset change, rather
		// than every frame.
		prevPageAnchor.runOnlyOnce = true;
		UIAnchor nextPageAnchor = this.nextPageBtn.GetComponent<UIAnchor>();
		nextPageAnchor.enabled = true;
		nextPageAnchor.runOnlyOnce = true;
		if (this.playerMode) {
			prevPageAnchor.side = UIAnchor.Side.BottomLeft;
			prevPageAnchor.pixelOffset = new Vector2(64.75f, 73.2f);
			nextPageAnchor.side = UIAnchor.Side.BottomRight;
			nextPageAnchor.pixelOffset = new Vector2(-73.2f, 73.2f);
			this.StartCoroutine("RestartUIFade");
            string popupString = LocalizationService.GetString("popupBack2ContainerAppPlayer", false);
			if (this.popupB2C.text != popupString) {
				this.popupB2C.text = "popupBack2ContainerAppPlayer";
			}
		} else {
			prevPageAnchor.side = UIAnchor.Side.Left;
			prevPageAnchor.pixelOffset = new Vector2(64.75f, 0);
			nextPageAnchor.side = UIAnchor.Side.Right;
			nextPageAnchor.pixelOffset = new Vector2(-73.2f, 0);
			this.pageCounter.transform.parent.localPosition = new Vector3(-90, 0, 0);
            this.StopCoroutine("RestartUIFade");
			this.ToggleOverlayToggles();
            this.LoadDraggableAssets();
			this.togglesOverlay.gameObject.SetActive(true);
			this.togglesOverlay.PlayForward();
            string popupString = LocalizationService.GetString("popupBack2ContainerApp", false);
			if (this.popupB2C.text != popupString && !this.guidedWizard) {
                this.popupB2C.text = "popupBack2ContainerApp";
			} else if (this.guidedWizard) {
				this.popupB2C.text = "popupBack2ContainerAppPlayer";
			}
		}
        this.storyTitleLabel.enabled = (this.playerMode);
        this.UpdatePageCount();
        this.UpdatePagesButtons();
    }

    public void SetUIVisibility(bool isVisible) {
        this.toolbarTp.gameObject.SetActive(isVisible);
        this.nextPageBtn.transform.parent.gameObject.SetActive(isVisible);
    }

    public void UpdatePageCount() {
        // A story with no pages still counts one, so a fresh story reads 1/1.
        int pagescount = (this.storyPages.Count == 0) ? 1 : this.storyPages.Count;
        this.pageCounter.text = (this.currentPage + 1) + "/" + (pagescount);
    }
    /// <summary>
    /// The arrows are hidden by zero scale rather than deactivated. Next shows when a later page
    /// exists, and in player mode also on the last page, where it leads to the ending screen.
    /// </summary>
    public void UpdatePagesButtons() {
        if(this.currentPage > 0) {
            this.prevPageBtn.localScale = Vector3.one;
        } else {
            this.prevPageBtn.localScale = Vector3.zero;
        }
        if(this.storyPages.Count > 0 && this.currentPage < this.storyPages.Count - 1 || this.playerMode && this.currentPage < this.storyPages.Count) {
            this.nextPageBtn.localScale = Vector3.one;
        } else {
            this.nextPageBtn.localScale = Vector3.zero;
        }
    }
    public void HideToobar() {
        // Because && binds tighter than ||, this closes the toolbar in edit mode when the tween
        // sits off its from value with factor 0, or in any mode when the factor is 1.
        if(!this.playerMode && this.toolbarTp.value != this.toolbarTp.from && this.toolbarTp.tweenFactor == 0 || this.toolbarTp.tweenFactor == 1) {
            this.toolbarTp.PlayReverse();
            this.toolbarTp.transform.GetComponent<AudioSource>().Play();
        }
    }

    public void ToggleOverlayToggles() {
        // The overlay plays backwards while the toolbar is away from its from position, and
        // forwards when it is there.
        if(this.toolbarTp.value != this.toolbarTp.from) {
            this.togglesOverlay.PlayReverse();
        } else {
            this.togglesOverlay.PlayForward();
        }
    }

    /// <summary>
    /// Used before the cover render so the stickers' edit buttons do not appear in the screenshot.
    /// </summary>
    public void HideAssetButtons() {
        SCAsset[] stickers = this.stickerContainer.GetComponentsInChildren<SCAsset>();
        foreach (SCAsset asset in stickers) {
            asset.HideEditButtons();
        }
    }
    #endregion
    
    #region SAVE AND LOAD STORY
    /// <summary>
    /// Writes the whole story to one XML file: a tile_data header with the title, cover file name
    /// and save time, then game_data with one page element per entry in storyPages and one sticker
    /// element per saved asset. The cover PNG is written first, so coverName is set before it goes
    /// into the header.
    /// </summary>
    public void SaveStory() {
        this.SetStoryTitle(this.screenMngr.titleInput.value);
        this.SaveStoryCover();
        string storyToSave = "<?xml version='1.0'?>\n<tile>\n";
        // Seconds since 1970 name new files and fill the timestamp.
        TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        // Whole seconds since the Unix epoch, used both as the timestamp and in new file names.
        int secondsSinceEpoch = (int)t.TotalSeconds;

        storyToSave += "\t<tile_data>\n\t\t<game>StoryCreator</game>\n\t\t<type>Content</type>\n\t\t<label>"+ContainerRegistry.EncodeXml(this.storyTitle)+"</label>\n\t\t<image_url>"+this.coverName+"</image_url>\n\t\t<timestamp>"+secondsSinceEpoch+"</timestamp>\n\t\t<startscounter>1</startscounter>\n\t\t<event>StoryCreatorContent</event>\n\t</tile_data>\n";
        // The title attribute is escaped with SecurityElement.Escape, while the label uses
        // EncodeXml.
        storyToSave += "\t<game_data>\n\t\t<story title='" + System.Security.SecurityElement.Escape(this.storyTitle) + "'>\n";

        int pageNo = 0;
        foreach (List<SCAsset> storyPage in this.storyPages) {
            storyToSave += "\t\t\t<page number='" + (pageNo++) + "'>\n\t\t\t\t<stickerslist>\n";
            foreach (SCAsset pageElement in storyPage) {
                storyToSave += "\t\t\t\t\t<sticker type='" + pageElement.type.ToString() + "' ";
                storyToSave += "imagename='" + pageElement.imageName + "' ";
                // Coordinates are written with float's default ToString, and LoadStory reads them
                // with float.Parse, so both use the current culture.
                storyToSave += "xpos='" + pageElement.position.x + "' ";
                storyToSave += "ypos='" + pageElement.position.y + "' ";
                storyToSave += "rotation='" + pageElement.rotation.eulerAngles.z + "' ";
                storyToSave += "depth='" + pageElement.depth + "' ";
                // Written as -1 or 1; LoadStory treats any value above zero as not flipped.
                int flipped = (pageElement.isFlipped) ? -1 : 1;
                storyToSave += "flipped='" + flipped + "' ";
                storyToSave += "height='" + pageElement.height + "' ";
                storyToSave += "width='" + pageElement.width + "' ";
                string encodedBalloonText = ContainerRegistry.EncodeXml(pageElement.balloonText);
                storyToSave += "text='" + encodedBalloonText +"'>";
                storyToSave += "</sticker>\n";
            }
            storyToSave += "\t\t\t\t</stickerslist>\n\t\t\t</page>\n";
        }
        storyToSave += "\t\t</story>\n\t</game_data>\n";
        storyToSave += "</tile>";

        string filename = string.Empty;
        // A new story gets a name built from the epoch seconds, and later saves reuse it.
        if(this.storyXmlFilename == null) {
            this.storyXmlFilename = "SC_0000" + secondsSinceEpoch + ".xml";
        } else {
            filename = storyXmlFilename;
        }
        // A name loaded from a full path already contains the directory, so the directory is not
        // added twice.
        if(this.storyXmlFilename.Contains(this.storiesXmlPath)) {
            filename = this.storyXmlFilename;
        } else {
            filename = this.storiesXmlPath + this.storyXmlFilename;
        }
        
		KeychainWrapper.Log(filename);
        // Overwrites any existing file of that name.
        File.WriteAllText(filename, storyToSave);
    }

    /// <summary>
    /// Writes storyCover as a PNG into Registry.tilesTexDir, reusing coverName if it is set, else
    /// SCRegistry.coverName, else a new name from the epoch seconds. Without a screenshot nothing
    /// is written, and coverName falls back to SCRegistry.coverName so the header still names a
    /// cover.
    /// </summary>
    public void SaveStoryCover() {
		
		if(this.storyCover != null) {
			KeychainWrapper.Log ("[+++] SaveStoryCover!");
			// Encode texture into PNG
			byte[] bytes = this.storyCover.EncodeToPNG();
			
			string fullPath = string.Empty;
			if(this.coverName == null) {
				string newcoverName = SCRegistry.coverName;
				if(newcoverName == null) {
					TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
					int secondsSinceEpoch = (int)t.TotalSeconds;
					this.coverName = "SC_cover_0000" + secondsSinceEpoch + ".png";
				} else {
					this.coverName = newcoverName;
				}
			}
			fullPath = Registry.tilesTexDir + this.coverName;
			KeychainWrapper.Log("fullPath: " + fullPath);
			File.WriteAllBytes(fullPath, bytes);
		} else {
			if(string.IsNullOrEmpty(this.coverName)) {
				this.coverName = SCRegistry.coverName;
			}
			KeychainWrapper.Log ("No screenshot has been taken for the cover!!! covername? (" + (string.IsNullOrEmpty(this.coverName) ? "is NULL" : this.coverName) + ")");
		}
    }

    /// <summary>
    /// Parses a saved story file into storyPages and shows the first page; a path that does not
    /// exist is ignored. A page that throws while it is parsed is skipped, and the other pages
    /// still load.
    /// </summary>
    public void LoadStory(string storyPath) {
        if(File.Exists(storyPath)) {
            string storyData = File.ReadAllText(storyPath);

            System.Xml.XmlDocument xDoc = new XmlDocument();
            // With no resolver, LoadXml fetches no external DTDs or entities.
            xDoc.XmlResolver = null;
            xDoc.LoadXml(storyData);

            XmlNodeList tileData = xDoc.SelectNodes("tile/tile_data");
            if (tileData.Count == 0) {
                KeychainWrapper.Log("NO TILE XML DATA");
            } else {
                XmlNode tile = tileData[0];
                foreach (XmlNode metaData in tile.ChildNodes) {
                    if (metaData.Name.ToLower() == "image_id") {
                        this.coverName = metaData.InnerText;
                    }
                }
            }

            XmlNode storyItem = xDoc.SelectSingleNode("/tile/game_data/story");
            // The story element and its title attribute must exist; without them this line throws.
            this.storyTitle = storyItem.Attributes["title"].Value;
            // The bundled default stories' titles are replaced by localized strings.
            if (this.storyTitle.ToLower() == "scherzo nella foresta") {
                this.storyTitle = LocalizationService.GetString("FRG_GAM_STC__7_0", false);
            } else if (this.storyTitle.ToLower() == "un nuovo amico") {
                this.storyTitle = LocalizationService.GetString("FRG_GAM_STC__8_0", false);
            } else if (this.storyTitle.ToLower().Contains("quest") && xDoc.SelectSingleNode("/tile/tile_data/event").InnerText.ToLower().Contains("_default")) {
                this.storyTitle = LocalizationService.GetString("FRG_GAM_STC__9_0", false);
            }
            this.storyTitleLabel.text = this.storyTitle;

            XmlNodeList storyPagesList = storyItem.ChildNodes;
            // A story element with no pages keeps whatever storyPages already held.
            if(storyPagesList.Count == 0) {
            } else {
                this.storyPages = new List<List<SCAsset>>();

                // +++++++++++++++++++ STORIES
                foreach (XmlNode page in storyPagesList) {
                    try {
                        // Each page's first child is its sticker list, so every sticker attribute
                        // is read from those child nodes.
                        XmlNodeList assetsList = page.FirstChild.ChildNodes;
                        List<SCAsset> pageAssets = new List<SCAsset>();
                        // +++++++++++++++++++ PAGES OF A STORY
                        foreach (XmlNode asset in assetsList) {
                            // Attributes that are missing keep the new asset's defaults, and
                            // unknown attributes are ignored.
                            SCAsset levItem = new SCAsset();

                            foreach (XmlAttribute assetProp in asset.Attributes) {

                                // +++++++++++++++++++ PAGES OF A STORY
                                switch(assetProp.Name) {
                                    case "type":
                                        SCAsset.AssetType tipo = SCAsset.AssetType.Element;
                                        // An unknown type value falls back to Element.
                                        switch(assetProp.Value.ToLower()) {
                                            case "element":
                                                tipo = SCAsset.AssetType.Element;
                                                break;
                                            case "background":
                                                tipo = SCAsset.AssetType.Background;
                                                break;
                                            case "balloon":
                                                tipo = SCAsset.AssetType.Balloon;
                                                break;
                                            default:
                                                tipo = SCAsset.AssetType.Element;
                                                break;
                                        }
                                        levItem.type = tipo;
                                        break;

                                    case "imagename":
                                        levItem.imageName = assetProp.Value;
                                        break;

                                    case "xpos":
                                        levItem.position = new Vector3(float.Parse(assetProp.Value), levItem.position.y, levItem.position.z);
                                        break;
                                    case "ypos":
                                        levItem.position = new Vector3(levItem.position.x,  float.Parse(assetProp.Value), levItem.position.z);
                                        break;
                                    case "flipped":
                                        float flip = float.Parse(assetProp.Value);
                                        // A flipped value of zero or less means flipped; for
                                        // example, 1 gives false and -1 gives true.
                                        levItem.isFlipped = (flip > 0) ? false : true;
                                        break;
                                    
                                    case "rotation":
                                        levItem.rotation = Quaternion.Euler(new Vector3(0, 0, float.Parse(assetProp.Value)));
                                        break;
                                    case "depth":
                                        levItem.depth = int.Parse(assetProp.Value);
                                        break;
                                    
                                    case "height":
                                        levItem.height = int.Parse(assetProp.Value);
                                        break;
                                    case "width":
                                        levItem.width = int.Parse(assetProp.Value);
                                        break;
                                    
                                    case "text":
                                        string assetTextVal = ContainerRegistry.DecodeXml(assetProp.Value);
                                        // Balloon text holding a localization key is replaced by
                                        // the localized string.
                                        if (assetTextVal.ToLower().Contains("frg_gam_stc")) {
                                            assetTextVal = LocalizationService.GetString(assetTextVal, false);
                                        }
                                        levItem.balloonText = assetTextVal;
                                        break;
                                    
                                    default:
                                        break;
                                }
                            }
                            // +++++++++++++++++++ ADD PAGE TO PAGES
                            pageAssets.Add(levItem);
                        }
                        storyPages.Add(pageAssets);
                    
                    } catch {
                    
                    }
                }
            }
            // Runs even when no pages were parsed; LoadPage then shows an empty board.
            this.LoadFirstPage();
        }
    }
    #endregion
    #region EXIT APP
    
    // Exit App
    public void BackToContainerApp() {
		// Restores the device sleep timeout and clears the registry cover name, so the next
		// editing session does not reuse it.
		Screen.sleepTimeout = this.mobileSleepTimer;
		SCRegistry.coverName = null;
        Application.LoadLevel("ContainerDashboard");
    }
    public void Quit() {
        // Quits the application outright instead of returning to the dashboard scene.
        Application.Quit();
    }
    #endregion
}
