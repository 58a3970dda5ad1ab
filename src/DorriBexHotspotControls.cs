/*
 * Runs a hotspot-editor scene: the user picks or photographs an image, taps it to drop between
 * four and eight named pins, then saves the result as an XML game file. Start wires click, slider,
 * camera and canvas events to private handlers and then runs the Intro coroutine, which loads both
 * image sliders, grows the frame and opens the gallery. Each accepted pin lives in the hotspots
 * list, which every handler edits and CreateXML reads. The image collider is switched on only when
 * a new pin may be placed, and waitingForInput is what links pin creation to the later setup
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using UnityEngine;

public class DorriBexHotspotControls : MonoBehaviour
{
    /// <summary>
    /// Static handle to the live instance, set in Awake and cleared in OnDestroy, so it is null
    /// whenever no controller exists.
    /// </summary>
    public static DorriBexHotspotControls instance = null;

    public DorriBexHotspotUIManager uiManager;
    public Scale9Sprite frame;
    public ClickListener[] clickListeners;
    public DorriBexCameraModule cameraModule;

    public DorriBexHotspotImageCanvas chosenImage;
    private Collider2D chosenImageCollider;

    public GameObject screenObscurator;
    public DorriBexHotspotImageSlider gallerySlider;
    public DorriBexHotspotImageSlider photoSlider;

    public SpriteRenderer optionsIcon;
    public SpriteRenderer background;

    public PopUp optionsPopup;
    public PopUp pinBoundsPopUp;
    public PopUpInput titlePopup;
    public DorriBexHotspotEndScreen endScreen;
    public Transform exitButton;

    public WrapTextMesh txtTutorial;

    /// <summary>
    /// Accepted pins in the order they were added; this order is kept when they are written to the
    /// XML.
    /// </summary>
    private List<DorriBexHotspotPin> hotspots = new List<DorriBexHotspotPin>();

    /// <summary>
    /// Target frame width and height in world units, used as the end values of the intro tweens.
    /// </summary>
    private const float F_W = 4.59f;
    private const float F_H = 3.46f;
    /// <summary>
    /// Allowed pin count. The options button refuses to save outside this range, and
    /// HandleHotspotCreated rejects any pin beyond the maximum.
    /// </summary>
    private const int MIN_HOTSPOTS_COUNT = 4;
    private const int MAX_HOTSPOTS_COUNT = 8;

    public GameObject wrongHotspotPositionEffect;

    public SpriteRenderer chosenImageRenderer;

    /// <summary>
    /// True from the moment a pin is accepted until HandleHotspotSetUp runs, which then re-enables
    /// the image collider.
    /// </summary>
    private bool waitingForInput;

    public string imageID;

    /// <summary>
    /// Cached GameObject used as the iTween target, so the onupdate callbacks land on this
    /// component.
    /// </summary>
    private GameObject g;
    /// <summary>
    /// Scratch values reused by UpdateOptionsIcon.
    /// </summary>
    private bool cacheB;
    private Color cacheC = default(Color);

    void Awake()
    {
        g = gameObject;
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // These statics are set before any camera module is instantiated, so every picture taken
        // in this scene uses this prefix and size.
        DorriBexCameraModule.prefix = "PIC_MBH_";
        DorriBexCameraModule.picWidth = 312;
        DorriBexCameraModule.picHeight = 234;

        foreach (ClickListener listener in clickListeners)
            listener.OnElementClicked += HandleClicks;

        if (gallerySlider != null)
            gallerySlider.OnImageSelected += HandleImageSelected;
        if (photoSlider != null)
        {
            photoSlider.OnImageSelected += HandleImageSelected;
            photoSlider.OnImageDeleted += HandleImageDeleted;
        }

        if (frame != null)
        {
            // The frame shrinks to a square of twice its border and stays hidden until Intro
            // tweens it out to full size.
            frame.widthHeight = Vector2.one * frame.borderSize * 2f;
            frame.GetComponent<Renderer>().enabled = false;
        }

        if (txtTutorial != null)
            txtTutorial.renderer.enabled = false;

        if (chosenImage != null)
        {
            chosenImage.OnHotspotCreated += HandleHotspotCreated;
            chosenImageRenderer = (SpriteRenderer)chosenImage.renderer;

            chosenImageCollider = chosenImage.collider2D;
            // Starts disabled so no pin can be placed before an image is chosen.
            chosenImageCollider.enabled = false;
        }

        // With no pin passed and waitingForInput still false, this call only sets the options
        // icon, which is half transparent at zero pins.
        HandleHotspotSetUp();

        StartCoroutine(Intro());
    }

    void OnDestroy()
    {
        instance = null;
    }

    private IEnumerator Intro()
    {
        if (screenObscurator != null)
            screenObscurator.SetActive(true);

        if (gallerySlider != null)
            gallerySlider.Initialize(Resources.LoadAll<Sprite>("images/hotspot"), false);
        if (photoSlider != null)
            yield return StartCoroutine(photoSlider.InitializeAsync(DorriBexHotspotImageSlider.GetMBHCustomPicturesPaths()));

        if (screenObscurator != null)
            screenObscurator.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        if (frame != null)
        {
            frame.GetComponent<Renderer>().enabled = true;

            // Width tweens from twice the border to F_W in 0.25 s, and height follows 0.1 s later.
            // The "onupdate" strings must match the UpdateFrame method names, because iTween calls
            // them by name.
            iTween.ValueTo(g, iTween.Hash(
                "time", 0.25f,
                "from", frame.borderSize * 2f,
                "to", F_W,
                "onupdate", "UpdateFrameWidth",
                "easetype", iTween.EaseType.easeOutBounce
                ));
            iTween.ValueTo(g, iTween.Hash(
                "time", 0.25f,
                "delay", 0.1f,
                "from", frame.borderSize * 2f,
                "to", F_H,
                "onupdate", "UpdateFrameHeight",
                "easetype", iTween.EaseType.easeOutBounce
                ));

            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.5f);

        uiManager.HideThumbnails();

        if (txtTutorial != null)
        {
            txtTutorial.UpdateText(LocalizationService.GetString("hsEditImagePlaceholder"));
            txtTutorial.renderer.enabled = true;
            iTween.ShakeScale(txtTutorial.gameObject, iTween.Hash("time", 0.25f, "x", 0.05f, "y", -0.025f));

            yield return new WaitForSeconds(0.25f);
        }

        // The gallery opens only at the end, after the frame and tutorial text are in place.
        uiManager.uiState = DorriBexHotspotUIManager.UIState.Gallery;
    }


    private void HandleClicks(ClickListener sender)
    {
        // While a camera module exists, every click is ignored, so the camera UI cannot be stacked
        // or bypassed.
        if (DorriBexCameraModule.instance != null)
            return;

        switch (sender.identity.ToLower())
        {
            // Gallery and camera toggle: clicking the open panel again switches the UI state to
            // None.
            case "gallery": uiManager.uiState = uiManager.uiState == DorriBexHotspotUIManager.UIState.Gallery ? DorriBexHotspotUIManager.UIState.None : DorriBexHotspotUIManager.UIState.Gallery; break;
            case "camera": uiManager.uiState = uiManager.uiState == DorriBexHotspotUIManager.UIState.Photo ? DorriBexHotspotUIManager.UIState.None : DorriBexHotspotUIManager.UIState.Photo; break;
            case "hotspot": uiManager.uiState = DorriBexHotspotUIManager.UIState.Spot; break;
            case "options":
                // With 3 pins, the popup reads the localized text with $$MIN$$ replaced by 4 and
                // $$MAX$$ by 8. The break that follows skips the save flow. Any exception raised
                // while building that popup is caught and discarded.
                if (hotspots.Count < MIN_HOTSPOTS_COUNT || hotspots.Count > MAX_HOTSPOTS_COUNT)
                {
                    if (pinBoundsPopUp != null)
                    {
                        try
                        {
                            PopUp popup = Instantiate(pinBoundsPopUp, Vector3.zero, Quaternion.identity) as PopUp;
                            WrapTextMesh text = popup.GetComponentInChildren<WrapTextMesh>();
                            text.UpdateText(LocalizationService.GetString("hsEditPinBounds").Replace("$$MIN$$", MIN_HOTSPOTS_COUNT.ToString()).Replace("$$MAX$$", MAX_HOTSPOTS_COUNT.ToString()));
                        }
                        catch
                        {
                        }
                    }
                    break;
                }
                if (optionsPopup != null)
                {
                    // The title popup's confirm callback goes to HandleInputPopUp, which writes
                    // the file.
                    PopUpInput option = GameObject.Instantiate(titlePopup, Vector3.zero, Quaternion.identity) as PopUpInput;
                    option.OnConfirm += HandleInputPopUp;
                }
                break;
            case "takepicture":
                if (DorriBexCameraModule.instance != null)
                    break;

                DorriBexCameraModule camModule = GameObject.Instantiate(cameraModule) as DorriBexCameraModule;
                camModule.OnPicTaken += HandleCameraPictureTaken;
                camModule.OnCancel += HandleCameraCancel;
                break;

            case "promptalbum":
                PromptGalleryPicture.instance.PromptForPicture();
                break;
        }
    }

    private void HandleCameraPictureTaken(Texture2D picture, string path)
    {
        // Sends the texture and its path to the photo slider as a single object array.
        // DontRequireReceiver means no error is raised if no component handles AddTexture.
        uiManager.photoSlider.SendMessage("AddTexture", new object[] {picture, path}, SendMessageOptions.DontRequireReceiver);
    }

    private void HandleCameraCancel()
    {
    }

    private void HandleInputPopUp(string gameTitle)
    {
        // The file name is MBH_ plus the registry timestamp; the file is written to the games XML
        // folder in UTF-8 before the end screen is shown.
        string file = "MBH_" + Registry.GetTimestamp() + ".xml";
        File.WriteAllText(Registry.gamesXMLDir + file, CreateXML(gameTitle), Encoding.UTF8);

        if (endScreen != null)
        {
            if (background != null)
                background.sortingLayerName = "PopUps";

            if (exitButton != null)
            {
                // Moves the exit button to z -7 and into the Default sorting layer, while the
                // background moves to PopUps, before the end screen is created.
                Vector3 pos = exitButton.position;
                pos.z = -7f;
                exitButton.position = pos;

                foreach (Renderer r in exitButton.GetComponentsInChildren<Renderer>())
                    r.sortingLayerName = "Default";
            }

            DorriBexHotspotEndScreen es = GameObject.Instantiate(endScreen, Vector3.zero, Quaternion.identity) as DorriBexHotspotEndScreen;
            es.Setup(file, gameTitle.ToUpperFirst());
        }
        else
            Application.LoadLevelAsync("DorriBexHotspotEditor"); // Reinicia o jogo
    }

    private void HandleImageSelected(Sprite sprite, string name)
    {
        // A new image removes every existing pin, since pin positions are stored relative to the
        // image.
        hotspots.ForEach(hotspot => Destroy(hotspot.gameObject));
        hotspots.Clear();

        chosenImageRenderer.sprite = sprite;

        imageID = string.IsNullOrEmpty(sprite.name) ? name : sprite.name; // -- This is important for when loading an image from a custom photo the name is a full path

        if (txtTutorial != null)
        {
            txtTutorial.UpdateText(LocalizationService.GetString("hsEditAddPin"));
            txtTutorial.renderer.enabled = true;
            iTween.ShakeScale(txtTutorial.gameObject, iTween.Hash("time", 0.25f, "x", 0.05f, "y", -0.025f));
        }

        uiManager.uiState = DorriBexHotspotUIManager.UIState.Spot;
        // Re-enabling the collider lets the canvas receive taps, which create pins.
        chosenImageCollider.enabled = true;
    }

    private void HandleImageDeleted()
    {
        hotspots.ForEach(hotspot => Destroy(hotspot.gameObject));
        hotspots.Clear();

        // Clearing imageID leaves CreateXML without an image element.
        chosenImageRenderer.sprite = null;

        imageID = null;

        if (txtTutorial != null)
        {
            txtTutorial.UpdateText(LocalizationService.GetString("hsEditImagePlaceholder"));
            txtTutorial.renderer.enabled = true;
            iTween.ShakeScale(txtTutorial.gameObject, iTween.Hash("time", 0.25f, "x", 0.05f, "y", -0.025f));
        }

        uiManager.uiState = DorriBexHotspotUIManager.UIState.Photo;
        chosenImageCollider.enabled = false;
    }

    private void HandleHotspotCreated(DorriBexHotspotPin hotspot)
    {
        // A ninth pin is destroyed at once, so the list never grows past MAX_HOTSPOTS_COUNT.
        if (hotspots.Count >= MAX_HOTSPOTS_COUNT)
        {
            Destroy(hotspot.gameObject);
            return;
        }

        // The image collider stays off until the pin is either rejected or set up, so no second
        // pin can be placed meanwhile.
        chosenImageCollider.enabled = false;

        Vector2 point = hotspot.transform.position;
        // For a collider radius of 0.3, neighbours within 0.6 are checked.
        float minDist = ((CircleCollider2D)hotspot.collider2D).radius * 2f;

        hotspot.textInput.collider2D.enabled = false; // -- here so when hitting with the colliders it doesnt hit the text input collider

        // This first overlap test only looks at the InputControls layer.
        Collider2D[] cols = Physics2D.OverlapCircleAll(hotspot.transform.position, minDist, 1 << LayerMask.NameToLayer("InputControls"));
        List<Collider2D> colsClone = new List<Collider2D>(cols);
        colsClone.RemoveAll(item => item.gameObject.GetInstanceID() == hotspot.gameObject.GetInstanceID()); // -- Discount himself
        cols = colsClone.ToArray();

        if (cols.Length > 1) // -- if more than one is multiple collisions
            hotspot.transform.position = point; // -- put him back

        // Check for boundaries - Used Extents to check Collisions
        Vector2 halfWidthPos = hotspot.transform.position;
        // The second test covers all layers and uses half the pin sprite's width as its radius;
        // the pin itself and null entries are removed.
        cols = Physics2D.OverlapCircleAll(halfWidthPos, hotspot.GetComponentInChildren<Renderer>().bounds.extents.x);
        List<Collider2D> cols2 = new List<Collider2D>(cols);
        cols2.RemoveAll(c => c == null || c.gameObject.GetInstanceID() == hotspot.gameObject.GetInstanceID()); // -- Discount himself
        cols = cols2.ToArray();

        // For example, a pin at x = 9.0 is rejected because 9.0 > 8.94, just like any pin that
        // touches another collider. On rejection, the effect plays at the tap point and the image
        // collider is turned back on.
        if (Mathf.Abs(halfWidthPos.x) > 8.94f || Mathf.Abs(halfWidthPos.y) > 5.28f || cols.Length > 0)
        {

            if (wrongHotspotPositionEffect != null)
                Instantiate(wrongHotspotPositionEffect, point, Quaternion.identity);

            chosenImageCollider.enabled = true;
            Destroy(hotspot.gameObject);
            return;
        }

        hotspot.textInput.collider2D.enabled = true;

        // The setup and delete events keep the list and the options icon current from here on.
        hotspot.OnHotspotSetUp += HandleHotspotSetUp;
        hotspot.OnHotspotDeleted += HandleHotspotDeleted;

        hotspots.Add(hotspot);

        // The image collider stays off until the pin reports setup through HandleHotspotSetUp.
        waitingForInput = true;

        uiManager.WaitForInput();

    }

    /// <summary>
    /// Also called from Start with no argument; in that case only the icon refresh runs.
    /// </summary>
    private void HandleHotspotSetUp(DorriBexHotspotPin hotspot = null)
    {
        if (waitingForInput)
        {
            waitingForInput = false;
            chosenImageCollider.enabled = true;
            uiManager.StopWaitingForInput();
        }

        UpdateOptionsIcon();
    }

    private string CreateXML(string title)
    {
        // The template must contain the $$TITLE$$, $$TIME$$ and $$DATA$$ placeholders that are
        // replaced below.
        string template = Resources.Load<TextAsset>("xml/DorriBex/hotspot_template").text;
        List<string> hotspots_image_list = new List<string>();

        if (imageID != null) // Save hotspot image
        {
            // For example, "beach.jpg" becomes the image name "beach", escaped for XML.
            string pic = SecurityElement.Escape(imageID.Replace(".jpg", string.Empty).Trim());
            KeychainWrapper.Log("picName" + pic);
            hotspots_image_list.Add("<image name=\"" + pic + "\" />");
        }

        foreach (DorriBexHotspotPin hotspot in hotspots)
        {
            Vector3 relativePos = hotspot.transform.position - chosenImage.transform.position;
            // A pin 1.5 right of and 0.25 below the image centre is written as
            // position="1.500,-0.250"; InvariantCulture keeps a dot as the decimal separator.
            hotspots_image_list.Add("<hotspot name=\"" + SecurityElement.Escape(hotspot.textInput.text.Trim().ToUpperFirst()) + "\" position=\"" + relativePos.x.ToString("0.000", CultureInfo.InvariantCulture) + "," + relativePos.y.ToString("0.000", CultureInfo.InvariantCulture) + "\" />");
        }

        // Each data line is joined with a newline and two tabs, and the first line also gets two
        // tabs.
        return
            template
                .Replace("$$TITLE$$", SecurityElement.Escape(title.ToUpperFirst()))
                .Replace("$$TIME$$", (Registry.GetTimestamp() / 1000).ToString())
                .Replace("$$DATA$$", "\t\t" + string.Join("\n\t\t", hotspots_image_list.ToArray()));
    }

    private void UpdateOptionsIcon()
    {
        if (optionsIcon != null)
        {
            // At 4 or more pins, the icon is fully opaque only if every pin is usable; otherwise
            // its alpha is 0.5. With 3 pins it stays at 0.5.
            cacheB = hotspots.Count >= MIN_HOTSPOTS_COUNT; // -- quantity
            if (cacheB)
            {
                foreach (DorriBexHotspotPin hotspt in hotspots)
                {
                    if (!hotspt.usable)
                    {
                        cacheB = false;
                        break;
                    }
                }
            }

            cacheC = optionsIcon.color;
            cacheC.a = cacheB ? 1f : 0.5f;
            optionsIcon.color = cacheC;
        }
    }

    private void HandleHotspotDeleted(DorriBexHotspotPin hotspot)
    {
        try
        {
            if (chosenImageCollider != null)
                chosenImageCollider.enabled = true;
            uiManager.uiState = DorriBexHotspotUIManager.UIState.Spot;
            // The pin is removed from the list while its event subscriptions stay in place; any
            // exception in this block is discarded, and the icon is refreshed afterwards.
            hotspots.Remove(hotspot);
        }
        catch
        {

        }

        UpdateOptionsIcon();
    }

    /// <summary>
    /// Only choice 1 acts: it opens the title popup. All other values do nothing.
    /// </summary>
    private void HandleOptionsConfirmed(int choise)
    {
        switch (choise)
        {
            default:
                break;
            case 1:
                PopUpInput option = GameObject.Instantiate(titlePopup, Vector3.zero, Quaternion.identity) as PopUpInput;
                option.OnConfirm += HandleInputPopUp;
                break;
        }
    }

    /// <summary>
    /// iTween calls this on every frame of the width tween; the frame's height is kept as it is.
    /// </summary>
    private void UpdateFrameWidth(float width)
    {
        if (frame == null)
            return;

        Vector2 size = frame.widthHeight;
        size.x = width;
        frame.widthHeight = size;
    }

    private void UpdateFrameHeight(float height)
    {
        if (frame == null)
            return;

        Vector2 size = frame.widthHeight;
        size.y = height;
        frame.widthHeight = size;
    }
}
