/*
 * Plays a saved hotspot game: it reads the game's XML, places a clickable copy of the hotspot
 * prefab for each named spot on the loaded picture, and then runs Quiz. In the first phase every
 * glowing spot must be tapped once; in the second, the names are dealt from a shuffled queue as
 * cards, and each waits for a tap on the spot with that name. HandleClicks ends each wait by
 * clearing waitForUserInteraction, which Quiz polls every frame. errorCount, passed to the end
 * screen, counts wrong taps in the second phase. HotspotRegistry holds a path that is cleared on
 * its first read.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml;
using System.Globalization;
using System.Text;
using UnityEngine;

public class DorriBexHotspotPlayerControls : MonoBehaviour
{
    public ClickListener hotspot;
    public DorriBexHotspotCard card;
    public TextMesh txtTitle;
    public TextMesh txtSubtitle;
    public SpriteRenderer image;
    public Transform cardStack;
    public DorriBexHotspotEndScreenPlayer endScreen;
    public GameObject positiveFeedback;
    public SpriteRenderer fadeSprite;
    public GameObject arrow;
    public GameObject winVFX;

    Queue<string> requestPool;
    string loadedGame;
    string request;
    int errorCount;
    bool waitForUserInteraction;
    DorriBexHotspotCard currentCard;
    Sprite picture;
    public static int depthOffset;

    /// <summary>
    /// Static; holds the path of the last game Initialize loaded.
    /// </summary>
    public static string lastLoadedPath = string.Empty;

    void Start()
    {
        depthOffset = 0;
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Instance IDs of spots already tapped in the free search, so a second tap on one does not
    /// count again.
    /// </summary>
    List<int> alreadyHitSpots = new List<int>();
    string[] hotspotNames = new string[] { };
    Vector2[] positions = new Vector2[] { };

    IEnumerator Initialize()
    {
        string gameXmlPath = Registry.currGameXMLPath;
        KeychainWrapper.Log("gameXmlPath: " + gameXmlPath);
        
        // The path is tried under the games directory first; if no file is there, the registry
        // value is used as a path by itself.
        loadedGame = Registry.gamesXMLDir + gameXmlPath;
        
        if (string.IsNullOrEmpty(gameXmlPath))
        {
            // No save was loaded, return to the dashboard
            KeychainWrapper.Log("loadedGame 1: " + loadedGame);
            Application.LoadLevelAsync("ContainerDashboard");
            yield break;
        }
        else
        {
            KeychainWrapper.Log("loadedGame 2: " + loadedGame);
            if (!File.Exists(loadedGame))
            {
                loadedGame = gameXmlPath;
                KeychainWrapper.Log("loadedGame 3: " + loadedGame);
            }
        }

        lastLoadedPath = loadedGame;

        // LoadXMLSaveFile fills these fields rather than its parameters, which is why they are
        // reset here and read after the yield.
        picture = null;
        hotspotNames = new string[] { };
        positions = new Vector2[] { };

        yield return StartCoroutine(LoadXMLSaveFile(loadedGame, picture, hotspotNames, positions));

        KeychainWrapper.Log("--- OUT THE COROUTINEEEEEEEE=");

        if (picture == null || hotspotNames.Length == 0 || positions.Length == 0)
        {
            KeychainWrapper.Log("--- picture=" + (picture != null ? picture.name : "NULL"));
            KeychainWrapper.Log("--- hotspotNames.Length=" + hotspotNames.Length);
            KeychainWrapper.Log("--- positions.Length.Length=" + positions.Length);

            // Invalid data is being loaded. Redirect to the dashboard, as these games shouldn't be playable
            Application.LoadLevelAsync("ContainerDashboard");
            yield break;
        }

        KeychainWrapper.Log("--- GO");

        // All the data is valid if we make it here
        image.sprite = picture;
        // Saved positions are offsets from the image's position; with the image at (1, 0), an
        // entry of (0.5, 0.2) puts the spot at (1.5, 0.2).
        Vector2 bias = image.transform.position;

        // Only index pairs present in both arrays are used; extra names or positions are ignored.
        for (int i = 0; i < Mathf.Min(hotspotNames.Length, positions.Length); i++)
        {
            // Nameless entries create no spot, and they are left out of the request queue below.
            if (string.IsNullOrEmpty(hotspotNames[i])) { continue; }

            ClickListener tmpCL = Instantiate(
                    hotspot
                    , bias + positions[i]
                    , Quaternion.identity
                ) as ClickListener;

            tmpCL.identity = hotspotNames[i];
            // Each spot gets the card stack so that switching off its glow slides its name onto
            // it.
            tmpCL.GetComponent<DorriBexHotspotPinPlayer>().cardPile = cardStack;
            tmpCL.OnElementClicked += HandleClicks;
        }

        // Shuffles by random comparisons so the request order varies; it must come after the spawn
        // loop because it breaks the index pairing of names and positions.
        Array.Sort(hotspotNames, (a, b) => { return UnityEngine.Random.Range(-1, 2); });
        requestPool = new Queue<string>(Array.FindAll(hotspotNames, n => !string.IsNullOrEmpty(n)));

        StartCoroutine(Quiz());
    }

    /// <summary>
    /// Runs the free search, the requests and the ending in order; delay is the wait before the
    /// free search and again before the first request.
    /// </summary>
    IEnumerator Quiz(float delay = 1f)
    {
        yield return new WaitForSeconds(delay);

        // Spots are found by the Spot tag, so the hotspot prefab needs that tag and a
        // DorriBexHotspotPinPlayer.
        GameObject[] tmp = GameObject.FindGameObjectsWithTag("Spot");
        DorriBexHotspotPinPlayer[] pins = new DorriBexHotspotPinPlayer[tmp.Length];

        for (int i = 0; i < pins.Length; i++)
        {
            pins[i] = tmp[i].GetComponent<DorriBexHotspotPinPlayer>();
        }

        // A null request puts HandleClicks in free-search mode.
        request = null;

        foreach (DorriBexHotspotPinPlayer pin in pins)
        {
            pin.isGlowing = true;
        }

        // At first errorCount counts the spots still to find, and HandleClicks ends the phase when
        // it reaches 0, so from then on it counts wrong taps: with 4 spots it starts at 4, drops
        // to 0, and two wrong taps later it is 2.
        errorCount = pins.Length;
        waitForUserInteraction = true;

        while (waitForUserInteraction)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.5f);
        // Fades the overlay in through Fade; a second tween below fades it out again.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", 0.5f
            , "from", 0f
            , "to", 1f
            , "onupdate", "Fade"
        ));

        yield return new WaitForSeconds(0.5f);
        
        txtSubtitle.text = string.Empty;

        if (arrow != null)
        {
            arrow.SetActive(true);
            iTween.MoveBy(arrow, iTween.Hash(
                "time", 2.0f
                , "x", -0.2f
                , "looptype", iTween.LoopType.pingPong
                , "easetype", iTween.EaseType.easeInOutSine
            ));
        }

        yield return new WaitForSeconds(0.5f);
        
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", 0.5f
            , "from", 1f
            , "to", 0f
            , "onupdate", "Fade"
        ));

        DorriBexHotspotCard lastCard = FindObjectOfType<DorriBexHotspotCard>();
        if (lastCard != null)
        {
            lastCard.SetName(string.Empty);
        }

        txtSubtitle.GetComponent<WrapTextMesh>().UpdateText(LocalizationService.GetString("hsPlayFindInImage"));
        iTween.ShakeScale(txtSubtitle.gameObject, iTween.Hash(
            "time", 0.25f, "x", 0.05f, "y", -0.025f
        ));

        // A nameless dummy card sits on the stack so the first request has a card to push out.
        currentCard = Instantiate(
           card
           , (Vector2)(cardStack.position + Vector3.forward * 15f)
           , Quaternion.identity
       ) as DorriBexHotspotCard;
        currentCard.isDummy = true;

        // Flush all cached cards
        DorriBexHotspotPinPlayer.FlushAll();

        yield return new WaitForSeconds(delay);

        while (requestPool.Count > 0)
        {
            request = requestPool.Dequeue();

            // The previous card moves back one unit in z and leaves with Out before the next name
            // is dealt.
            currentCard.transform.position -= Vector3.forward;
            currentCard.Out();

            currentCard = Instantiate(
                card
                , (Vector2)cardStack.position
                , Quaternion.identity
            ) as DorriBexHotspotCard;
            currentCard.SetName(request);

            waitForUserInteraction = true;

            // Ends when HandleClicks sees a tap on the spot matching request.
            while (waitForUserInteraction)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // last request served
        if (currentCard != null)
        {
            currentCard.Out();
        }

        yield return new WaitForSeconds(1.5f);
        if (arrow != null)
        {
            arrow.SetActive(false);
        }
        if (winVFX != null)
        {
            Instantiate(winVFX, Vector3.zero, Quaternion.identity);
            yield return new WaitForSeconds(1.0f);
        }

        // The card stack and the picture both slide 4 units down over 0.5 s before the end screen
        // appears.
        iTween.MoveBy(cardStack.gameObject, iTween.Hash(
            "time", 0.5f
            , "y", -4f
            , "easetype", iTween.EaseType.easeInSine
        ));

        iTween.MoveBy(image.transform.parent.gameObject, iTween.Hash(
            "time", 0.5f
            , "y", -4f
            , "easetype", iTween.EaseType.easeInSine
        ));

        yield return new WaitForSeconds(0.5f);
        txtSubtitle.renderer.enabled = false;

        DorriBexHotspotEndScreenPlayer me = Instantiate(endScreen, Vector3.zero, Quaternion.identity) as DorriBexHotspotEndScreenPlayer;
        me.Setup(loadedGame, errorCount);
        // Removes only this component; the spawned objects stay in the scene.
        Destroy(this);
    }

    void HandleClicks(ClickListener sender)
    {
        // Taps between waits, such as during fades and card moves, are ignored.
        if (!waitForUserInteraction)
        {
            return;
        }

        if (request == null)
        {
            // free search
            if (alreadyHitSpots.Contains(sender.gameObject.GetInstanceID()))
            {
                return;
            }

            alreadyHitSpots.Add(sender.gameObject.GetInstanceID());
            
            // If the tapped object has no DorriBexHotspotPinPlayer in its children, the exception
            // skips the decrement; the spot is still recorded as hit, but errorCount does not
            // fall.
            try 
            { 
            	sender.GetComponentInChildren<DorriBexHotspotPinPlayer>().isGlowing = false;
            	errorCount--; 
        	}
            catch 
            { 
            }


            if (errorCount == 0)
            {
                waitForUserInteraction = false;
            }
        }
        else
        {
            // Matching is by exact identity, so with two spots of the same name either one
            // answers; the tapped spot is destroyed and cannot answer again.
            if (sender.identity == request)
            {
                if (positiveFeedback != null)
                {
                    Instantiate(positiveFeedback, (Vector2)sender.transform.position, Quaternion.identity);
                }
                
                Destroy(sender.gameObject);
                waitForUserInteraction = false;
            }
            else
            {
                // Each wrong tap adds one error, shakes the current card and plays the error
                // sound.
                errorCount++;
            	 
                iTween.ShakeRotation(
                    currentCard.gameObject
                    , Vector3.forward * 15f
                    , 0.5f
                );

                BucketSoundMgr.instance.PlayError();
            }
        }
    }

    IEnumerator LoadXMLSaveFile(string loadedGame, Sprite picture, string[] names, Vector2[] positions)
    {
        KeychainWrapper.Log("loadedGame=" + loadedGame);
        // Waits one frame before reading the file.
        yield return null;
        XmlDocument saveFile = new XmlDocument();
        // A null resolver keeps the parser from fetching external DTDs or entities.
        saveFile.XmlResolver = null;
        string xmlString = System.IO.File.ReadAllText(loadedGame, Encoding.UTF8);        
        KeychainWrapper.Log("xmlString=" + xmlString);
        saveFile.LoadXml(xmlString);
        // Only the first tile_data and game_data elements are read.
        XmlNodeList tileData = saveFile.GetElementsByTagName("tile_data").Item(0).ChildNodes;
        XmlNodeList gameData = saveFile.GetElementsByTagName("game_data").Item(0).ChildNodes;

        // Built-in games store localization keys instead of text: a label "Red Car" is looked up
        // as MBH_DEF_Red-Car and then decoded.
        bool defaultGame = saveFile.SelectSingleNode("/tile/tile_data/event").InnerText.ToLower().Contains("_default");
        string defPrefix = "MBH_DEF_";

        for (int i = 0; i < tileData.Count; i++)
        {
            // Only the first label sets the title.
            if (tileData.Item(i).Name.ToLower() == "label")
            {
                if(!defaultGame)
                {
                    txtTitle.text = tileData.Item(i).InnerText;
                }
                else
                {
                    txtTitle.text = ContainerRegistry.DecodeXml(LocalizationService.GetString(defPrefix + tileData.Item(i).InnerText.Replace(" ", "-")));
                }
                KeychainWrapper.Log("txtTitle.text=" + txtTitle.text);
                break;
            }
        }

        bool imageFound = true;

        List<string> pinNames = new List<string>();
        List<Vector2> pinPositions = new List<Vector2>();
        string[] tmpS = new string[] { };
        string imgName = null;

        // If there are several image nodes, the last one sets the picture.
        foreach (XmlNode node in gameData)
        {
            if (node.Name.ToLower() == "image")
            {
				imgName = node.Attributes["name"].InnerText;
                KeychainWrapper.Log("load name: @" + imgName);


                // Names starting with pic_, in any case, are camera-roll photos loaded from disk
                // as .jpg; other names load a sprite from Resources under images/hotspot.
                if(imgName.ToLower().StartsWith("pic_"))
				{
					imgName = Registry.cameraRollPath + imgName + ".jpg";

				    KeychainWrapper.Log("load name: @PATH=" + imgName);

					WWW fileAccess = new WWW("file://" + imgName);

					KeychainWrapper.Log("wait for file access is done ");

					yield return fileAccess;

					KeychainWrapper.Log("file access is ready ");

					// A failed read falls back to the bundled missing-image sprite, so the game
					// can still start.
					if(!string.IsNullOrEmpty(fileAccess.error) || !fileAccess.isDone || fileAccess.texture == null)
					{

						KeychainWrapper.Log("FILE ACCESS ERROR!!!!! (" + fileAccess.error + "); use default missing image.");
						this.picture = Resources.Load<Sprite>("images/missing/missing");
						
					}
					else
					{
						KeychainWrapper.Log("try to create a sprite ");

						// Center pivot at 70 pixels per world unit: a 700-pixel-wide photo becomes
						// 10 units wide.
						this.picture = Sprite.Create(
								fileAccess.texture
								, new Rect(0, 0, fileAccess.texture.width, fileAccess.texture.height)
								, Vector2.one * 0.5f
								, 70
						);

						KeychainWrapper.Log("sprite has been created ");

					}
				}
				else
				{    
                	this.picture = Resources.Load<Sprite>("images/hotspot/" + imgName);
                }
            }
            else if (node.Name.ToLower() == "hotspot")
            {
                string pinName = node.Attributes["name"].Value;
                KeychainWrapper.Log("pinName=" + pinName);
                
                if(defaultGame)
                {
                    pinName = ContainerRegistry.DecodeXml(LocalizationService.GetString(defPrefix + pinName.Replace(" ", "-")));
                }

                pinNames.Add(pinName);
                // Entries are added in XML order, so names and positions stay paired by index.
                tmpS = node.Attributes["position"].Value.Split(new char[] { ',' });
                // Positions are stored as "x,y" with a point for decimals, whatever the device's culture.
                pinPositions.Add(new Vector2(float.Parse(tmpS[0], CultureInfo.InvariantCulture), float.Parse(tmpS[1], CultureInfo.InvariantCulture)));
            }
        }

        KeychainWrapper.Log("*** imageFound? " + imageFound);

        if (imageFound)
        {
            // Results go to the fields that Initialize reads.
            hotspotNames = pinNames.ToArray();
            this.positions = pinPositions.ToArray();
        }

        KeychainWrapper.Log("*** picture=" + (this.picture != null ? this.picture.name : "NULL"));
        KeychainWrapper.Log("*** hotspotNames.Length=" + hotspotNames.Length);
        KeychainWrapper.Log("*** positions.Length.Length=" + this.positions.Length);
    }

    void Fade(float a)
    {
        if (fadeSprite != null)
        {
            // White overlay whose alpha is the tweened value.
            fadeSprite.color = new Color(1f, 1f, 1f, a);
        }
    }
}

/// <summary>
/// Holds a game path that can be read once: reading returns the stored value and clears it, so
/// after setting "a.xml" the first read gives "a.xml" and the next gives null.
/// </summary>
public static class HotspotRegistry
{
    static string _loadedGame = null;
    public static string loadedGame
    {
        get
        {
            string s = _loadedGame;
            // Clears the value through the setter.
            loadedGame = null;

            return s;
        }
        set
        {
            _loadedGame = value;
        }
    }
}
