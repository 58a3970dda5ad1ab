/*
 * Builds a scrollable grid of game tiles from XML files on disk and manages selecting and deleting
 * them. Start records the static instance, and Init copies bundled default XML into the games
 * folder when missing, parses each matching file into a GameTile, starts one coroutine per tile to
 * load its cover, sorts the tiles newest first and passes them to ShowTiles. ShowTiles clears the
 * grid and, while isSmartphone is false, places tiles into column grids through AddColumn and
 * AddTile, which share the current column and the tile and column counters, padding with empty
 * tiles. Delete mode is broadcast to child tiles, and UpdateTileToDeleteLabel counts the
 * selection. Confirming a deletion waits while nInDeletion is above zero, then rebuilds the grid
 * with Init.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Xml;
using System.Linq;

public class Dashboard : MonoBehaviour
{
    public bool debugging;
    /// <summary>
    /// Private and never assigned in this class, so it stays false and ShowTiles uses the
    /// horizontal, column-filling layout.
    /// </summary>
    private bool isSmartphone;
    /// <summary>
    /// ShowTiles resets this to 3 for each tile, and BalanceColumns adds empty columns until
    /// columnsCount reaches it.
    /// </summary>
    public int minColumns = 3;
    /// <summary>
    /// AddColumn opens a new column once the open one holds this many tiles; ShowTiles sets it to 6
    /// for 12 or more tiles and to 4 otherwise.
    /// </summary>
    public int maxTilesPerColumn = 6;
    public GameTileInstance gameTilePrefab;
    public GameObject columnGridPrefab;
    public UILabel tileSelectedLabel;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null while no dashboard is alive.
    /// </summary>
    public static Dashboard instance = null;

    public Transform mainDashboard;
    public Transform filteredDashboard;
    public bool gameIsLoading;

    /// <summary>
    /// Layout cursor shared by ShowTiles, AddColumn, AddTile and the padding helpers: the column
    /// being filled, its tile count, the number of columns made and the index of the tile being
    /// placed. ShowTiles resets all four before each layout.
    /// </summary>
    private GameObject currColumnGrid;
    private int tilesInColumnCount;
    private int columnsCount;
    private int gameTilesCount;

    private UIGrid colGridComp;
    private UIScrollView scrollView;
    private string appPath;
    private List<GameTile> gameTiles;
    private List<GameTile> filteredTiles;
    private string filteredBy = string.Empty;
    private bool deleteMode;

    /// <summary>
    /// Any assignment, even of the current value, runs ToggleDeleteMode, which broadcasts the state
    /// to child tiles and refreshes the selection label.
    /// </summary>
    public bool _deleteMode
    {
        get
        {
            return deleteMode;
        }
        set
        {
            deleteMode = value;
            ToggleDeleteMode(deleteMode);
        }
    }

    /// <summary>
    /// Selection count kept by UpdateTileToDeleteLabel; -1 means no count is active, and 0 makes it
    /// leave delete mode.
    /// </summary>
    public int deleteC = -1;
    /// <summary>
    /// ConfirmDeletion sets it to 0 before broadcasting DeleteTile; ReloadDashboard waits each
    /// frame while it is above 0, then sets it back to -1.
    /// </summary>
    public int nInDeletion = -1;

    /// <summary>
    /// Walks the active children on every read and counts the checked UIToggle components; it
    /// returns 0 outside delete mode and does not use deleteC.
    /// </summary>
    public int nSelectedTiles
    {
        get
        {
            int n = 0;
            if(deleteMode)
            {
                UIToggle[] toggles = GetComponentsInChildren<UIToggle>();
                foreach (UIToggle t in toggles)
                    if (t.value)
                        n++;
            }
            return n;
        }
    }

    private void Start()
    {
        instance = this;

        // appPath and both lists must exist before Init runs, because Init reads them.
        appPath = Registry.gamesXMLDir;
        mainDashboard = transform;
        gameTiles = new List<GameTile>();
        filteredTiles = new List<GameTile>();

        Resources.UnloadUnusedAssets();

        colGridComp = mainDashboard.GetComponent<UIGrid>();
        scrollView = transform.parent.GetComponent<UIScrollView>();

        // The label's grandparent is kept hidden until delete mode shows a selection.
        tileSelectedLabel.transform.parent.parent.gameObject.SetActive(false);

        StartCoroutine(Init());

        if (!Registry.firstStartCompleted)
            LoginManager.instance.CheckMKIntegration(false);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("-----------> [ON PAUSE] status = " + pauseStatus);
    }

    /// <summary>
    /// Both lists are cleared first, so a rerun from ReloadDashboard does not duplicate tiles.
    /// Everything up to the final yield runs in the first frame; the cover images arrive later
    /// through their own coroutines.
    /// </summary>
    private IEnumerator Init()
    {
        gameTiles.Clear();
        filteredTiles.Clear();

        // Defaults are written before the scan, so they are listed below; a file with the same
        // name is left as it is.
        CopyDefaultXML();

        if (Directory.Exists(appPath))
        {
            List<string> xmlPaths = Directory.GetFiles(appPath)
                                             .ToList<string>();
            List<string> gamePaths = new List<string>();

            foreach (string xPath in xmlPaths)
            {
                // Takes the text after the last platform separator. If that still contains
                // games_data, the alternate separator is tried: on Windows,
                // C:\data\games_data/SC1.xml first gives games_data/SC1.xml and then SC1.xml.
                string xmlName = xPath.Substring(xPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                if (xmlName.Contains("games_data"))
                {
                    xmlName = xPath.Substring(xPath.LastIndexOf(Path.AltDirectorySeparatorChar) + 1);
                }
                // Only names starting with SC when the running game is StoryCreator, or with MB
                // when it is DorriBex, become tiles.
                if ((Registry.game == Registry.GameName.StoryCreator && xmlName.StartsWith("SC")) || 
                    (Registry.game == Registry.GameName.DorriBex && xmlName.StartsWith("MB")))
                {
                    gamePaths.Add(xPath);
                }

            }

            foreach (string gPath in gamePaths)
            {
                GameTile tile = new GameTile();
                string xmlText = File.ReadAllText(gPath);
                XmlDocument xmlDoc = new XmlDocument();
                // A file cut short or malformed is skipped, so the other files still become tiles.
                try
                {
                    xmlDoc.LoadXml(xmlText);
                }
                catch (XmlException ex)
                {
                    KeychainWrapper.Log("CATCHED EXCEPTION\n" + ex);
                    continue;
                }
                tile.tileXDoc = xmlDoc;
                tile.tileXDName = gPath;
                // Reads only the first tile_data under a root element named tile.
                XmlNodeList nodeList = xmlDoc.SelectNodes("tile/tile_data");
                // A file with no tile/tile_data node is skipped; later files in the folder are still
                // loaded.
                if (nodeList.Count == 0)
                    continue;
                XmlNode tileNode = nodeList[0];
                // Counts every child node, including non-element ones, to stagger file image
                // loads: the node at i = 2 waits 2 × 0.051 = 0.102 s.
                int i = 0;
                foreach (XmlNode nodeProp in tileNode.ChildNodes)
                {
                    bool useDefaultImage = true;

                    // A bad value (an unknown game or type name, or a non-number in timestamp or
                    // startscounter) is logged and that element is skipped; the tile's other
                    // elements are still read, and the tile is kept.
                    try
                    {
                        if (nodeProp is XmlElement)
                        {
                            string nodeName = nodeProp.Name.ToLower();
                            // The name is lower-cased, so Image_URL and image_url match the same
                            // case.
                            switch (nodeName.ToLower())
                            {
                                case "game":
                                    {
                                        tile.SetGame(nodeProp.InnerText);
                                        break;
                                    }
                                case "type":
                                    {
                                        tile.SetType(nodeProp.InnerText);
                                        break;
                                    }
                                case "label":
                                    {
                                        tile.label = nodeProp.InnerText;
                                        break;
                                    }
                                case "image_url":
                                    {
                                        useDefaultImage = false;
                                        // The text is appended directly to Registry.tilesTexDir,
                                        // with no separator added.
                                        string coverPath = Registry.tilesTexDir + nodeProp.InnerText;
                                        StartCoroutine(SetTileImage(tile, coverPath, useDefaultImage, i, xmlText));
                                        break;
                                    }
                                case "image_id":
                                    {
                                        if (useDefaultImage)
                                        {
                                            // With defaulImage true, the text names a resource
                                            // under tile_images_default rather than a file.
                                            StartCoroutine(SetTileImage(tile, nodeProp.InnerText, useDefaultImage, i, xmlText));
                                        }
                                        break;
                                    }
                                case "event":
                                    {
                                        tile.eventToLaunch = nodeProp.InnerText;
                                        break;
                                    }
                                case "timestamp":
                                    {
                                        string timeStamp = nodeProp.InnerText;
                                        // SortByDate orders tiles by this value.
                                        tile.timestamp = Int32.Parse(timeStamp);
                                        break;
                                    }
                                case "startscounter":
                                    {
                                        string startsCount = nodeProp.InnerText;
                                        // SortByPreference orders tiles by this value.
                                        tile.startsCount = Int32.Parse(startsCount);
                                        break;
                                    }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        KeychainWrapper.Log("CATCHED EXCEPTION\n" + ex);
                        // i still advances, so the following image loads keep their delay slots.
                        i++;
                        continue;
                    }

                    i++;
                }
                gameTiles.Add(tile);
            }
        }

        // SortByDate returns a new list, so gameTiles stays in folder order.
        List<GameTile> mainTiles = new List<GameTile>();

        foreach (GameTile gt in gameTiles)
            mainTiles.Add(gt);

        mainTiles = SortByDate(mainTiles);
        ShowTiles(mainTiles, mainDashboard);
        yield return null;
    }

    /// <summary>
    /// Sets the cover either from a file, when defaulImage is false and the file exists, or from
    /// tile_images_default. It writes tile.image and tile.imageName only when it finishes, which
    /// can be after ShowTiles has created the tile objects.
    /// </summary>
    private IEnumerator SetTileImage(GameTile tile, string url, bool defaulImage, int i, string xmlText)
    {
        // LoadImage replaces the 512×386 size with the size of the decoded image.
        Texture2D tileCover = new Texture2D(512, 386, TextureFormat.RGB24, false, true);

        if (!defaulImage && File.Exists(url) && !string.IsNullOrEmpty(url))
        {
            yield return new WaitForSeconds(i * 0.051f);

            tileCover.LoadImage(File.ReadAllBytes(url));
            tileCover.wrapMode = TextureWrapMode.Clamp;
            tileCover.anisoLevel = 1;
            tileCover.mipMapBias = -1;
            tileCover.filterMode = FilterMode.Bilinear;
            // Compresses at normal quality, then Apply uploads the result to the GPU.
            tileCover.Compress(false);
            tileCover.Apply();
        }
        else
        {
            // A missing file falls back to a built-in image chosen from the game and the raw XML
            // text.
            if (!defaulImage && !File.Exists(url))
            {
                url = string.Empty;
            }

            if (string.IsNullOrEmpty(url))
            {
                switch (Registry.game)
                {
                    case Registry.GameName.StoryCreator:
                        {
                            url = "sceditor";
                            break;
                        }
                    case Registry.GameName.DorriBex:
                        {
                            // The first word found anywhere in the XML, in the order bucket,
                            // flashcards, hotspot, sequence, picks the image; if none is found,
                            // url stays empty.
                            if (xmlText.Contains("bucket"))
                                url = "bucket";
                            else if (xmlText.Contains("flashcards"))
                                url = "flashcards";
                            else if (xmlText.Contains("hotspot"))
                                url = "hotspot";
                            else if (xmlText.Contains("sequence"))
                                url = "sequence";
                            break;
                        }
                }
            }

            // Resources.Load returns null when nothing matches, and the tile then gets a null
            // image.
            tileCover = (Texture2D)Resources.Load("tile_images_default/" + url);
            yield return new WaitForSeconds(0);
        }

        tile.image = tileCover;
        // Holds the file path or the resource name that was used.
        tile.imageName = url;
    }

    /// <summary>
    /// Writes each TextAsset under Resources/tile_xml_default to appPath as name.xml, never
    /// overwriting an existing file. The name is appended to appPath with no separator added.
    /// </summary>
    public void CopyDefaultXML()
    {
        UnityEngine.Object[] files = Resources.LoadAll("tile_xml_default");
        foreach (UnityEngine.Object o in files)
        {
            // Checked inside the loop, so the directory is not created when there are no default
            // resources.
            if (!Directory.Exists(appPath))
                Directory.CreateDirectory(appPath);

            string path = appPath + ((o as TextAsset).name) + ".xml";

            if (!File.Exists(path))
            {
                File.WriteAllText(path, (o as TextAsset).text);
            }
        }
    }

    /// <summary>
    /// Lays out the tiles by their order in the list. With 12 or more tiles, six fit in each column
    /// and the scroll view y is 0. With fewer, each tile gets its own four-slot column and y is
    /// -500.
    /// </summary>
    private void ShowTiles(List<GameTile> tiles, Transform dashboardGrid)
    {
        colGridComp = dashboardGrid.GetComponent<UIGrid>();
        scrollView = dashboardGrid.transform.parent.GetComponent<UIScrollView>();

        // DestroyImmediate removes the old columns at once, before new ones are added.
        Clear(dashboardGrid);
        gameTilesCount = 0;
        tilesInColumnCount = 0;
        columnsCount = 0;
        currColumnGrid = null;

        if(isSmartphone)
        {
            scrollView.movement = UIScrollView.Movement.Vertical;
            colGridComp.arrangement = UIGrid.Arrangement.Vertical;
        }
        else
        {
            scrollView.movement = UIScrollView.Movement.Horizontal;
            colGridComp.arrangement = UIGrid.Arrangement.Horizontal;
        }



        foreach (GameTile tile in tiles)
        {
            if (!isSmartphone)
            {
                minColumns = 3;

                if (tiles.Count >= 12)
                {
                    Vector3 auxPos = scrollView.transform.localPosition;
                    auxPos.y = 0f;
                    scrollView.transform.localPosition = auxPos;

                    maxTilesPerColumn = 6;
                    AddColumn(dashboardGrid);

                    // Indices 0 and 11 of each block of twelve (0, 11, 12, 23, …) are big tiles
                    // followed by three empty slots. For 12 tiles: column 0 holds tile 0 and its
                    // empties plus tiles 1–2, column 1 holds tiles 3–8, and column 2 holds 9, 10,
                    // and 11 with its empties.
                    if ((gameTilesCount % 12 == 0) || ((gameTilesCount + 1) % 12 == 0))
                    {
                        AddTile(tile, gameTilesCount + string.Empty, GameTileInstance.Size.big);

                        for (int insert = 0; insert < 3; insert++)
                            AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);                     
                    }
                    else
                    {
                        AddTile(tile, gameTilesCount + string.Empty, GameTileInstance.Size.small);
                    }



                    // After the last tile, one padding column of two empty tiles is added. The
                    // body runs once, because at least three columns exist by then; in the 12-tile
                    // trace this makes a fourth column.
                    if (gameTilesCount == tiles.Count - 1 && columnsCount < 5)
                    {
                        do
                        {
                            KeychainWrapper.Log("ADD EMPTY COLUMNS");


                            currColumnGrid = null;
                            AddColumn(dashboardGrid);
                            AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
                            AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
                        } while (columnsCount < 2);
                    }
                }
                else
                {
                    Vector3 auxPos = scrollView.transform.localPosition;
                    auxPos.y = -500f;
                    scrollView.transform.localPosition = auxPos;

                    maxTilesPerColumn = 4;
                    AddColumn(dashboardGrid);
                    // A big tile plus three empties fills the four slots, so the next AddColumn
                    // opens a fresh column.
                    AddTile(tile, gameTilesCount + string.Empty, GameTileInstance.Size.big);

                    for (int insert = 0; insert < 3; insert++)
                        AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
                }

                // With fewer than three tiles, padding columns are added until there are three;
                // two tiles get one extra column.
                if (gameTilesCount == (tiles.Count - 1) && columnsCount < minColumns)
                {
                    BalanceColumns(dashboardGrid);
                }
            }

            gameTilesCount++;
        }

        // Moves the scroll view back to its start, then has the grid rearrange its column
        // children.
        scrollView.ResetPosition();
        colGridComp.Reposition();

        // Enables this object's anchor and the parent's anchor, then replays the TweenPosition
        // from its start after each layout.
        UIAnchor anchor = GetComponent<UIAnchor>();
        anchor.pixelOffset = new Vector2(500f, 2700f);
        anchor.enabled = true;
        EnableAnchor();
        TweenPosition tpComp = GetComponent<TweenPosition>();
        tpComp.ResetToBeginning();
        tpComp.PlayForward();
    }

    public void EnableAnchor()
    {
        UIAnchor anchor = transform.parent.GetComponent<UIAnchor>();
        anchor.pixelOffset = new Vector2(50f, 0f);
        anchor.enabled = true;
        anchor.runOnlyOnce = false;
    }

    public void DisableAnchor()
    {
        UIAnchor anchor = transform.parent.GetComponent<UIAnchor>();
        anchor.pixelOffset = new Vector2(50f, 0f);
        // With runOnlyOnce set, the anchor applies one more time and then stops updating.
        anchor.runOnlyOnce = true;
    }

    private IEnumerator UnanchorDashboard()
    {
        // After 0.75 s, lets the filtered dashboard's anchor stop after its next update.
        yield return new WaitForSeconds(0.75f);
        filteredDashboard.GetComponent<UIAnchor>().runOnlyOnce = true;
    }

    public bool IsFilteredBy(string filterTag)
    {
        if (filteredBy == filterTag)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Returns a new list, newest first; LINQ ordering is stable, so equal timestamps keep their
    /// input order.
    /// </summary>
    public List<GameTile> SortByDate(List<GameTile> tilesList)
    {
        List<GameTile> lst = new List<GameTile>();
        lst = (from o in tilesList orderby o.timestamp descending select o).ToList();

        return lst;
    }

    /// <summary>
    /// Sorts in place, by start count, highest first; the sorted copy is made before Clear, so no
    /// tiles are lost.
    /// </summary>
    public void SortByPreference(List<GameTile> tilesList)
    {
        List<GameTile> lst = (from t in tilesList orderby t.startsCount descending select t).ToList();
        tilesList.Clear();
        tilesList.AddRange(lst);
    }

    /// <summary>
    /// Does nothing while the open column has room, so callers can call it before every tile.
    /// Columns are named from the count before it is incremented: the first is 0_ColumnGrid.
    /// </summary>
    private void AddColumn(Transform dashboardGrid)
    {
        if (currColumnGrid == null || tilesInColumnCount >= maxTilesPerColumn)
        {
            tilesInColumnCount = 0;
            currColumnGrid = Instantiate(columnGridPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            currColumnGrid.name = ((columnsCount++) + "_ColumnGrid");
            currColumnGrid.transform.parent = dashboardGrid;
            currColumnGrid.transform.localScale = Vector3.one;
            currColumnGrid.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Adds the empty tile to the open column if it has room, then closes the column so the next
    /// tile starts a new one.
    /// </summary>
    private void AppendMarginColumn(Transform dashboardGrid)
    {
        AddColumn(dashboardGrid);
        AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
        currColumnGrid = null;
    }

    /// <summary>
    /// Closes the column first, so the empty tile always gets a new column of its own.
    /// </summary>
    private void PrependMarginColumn(Transform dashboardGrid)
    {
        currColumnGrid = null;
        AddColumn(dashboardGrid);
        AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
    }

    /// <summary>
    /// Always adds at least one column, because the check comes after the body; each added column
    /// holds two empty tiles.
    /// </summary>
    private void BalanceColumns(Transform dashboardGrid)
    {
        do
        {
            KeychainWrapper.Log("BalanceColumns");

            currColumnGrid = null;
            AddColumn(dashboardGrid);
            AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
            AddTile(new GameTile(), gameTilesCount + string.Empty, GameTileInstance.Size.empty);
        } while (columnsCount < minColumns);
    }

    /// <summary>
    /// An open column is required, so call AddColumn first. Padding tiles share the index of the
    /// tile being placed, and their xmlPath is empty.
    /// </summary>
    private void AddTile(GameTile tile, string tilesC, GameTileInstance.Size size)
    {
        // Left-pads the index to six digits (7 becomes 000007) so object names sort in tile order.
        // Substring throws if the index has more than six digits.
        string updatedIndex = "000000".Substring(tilesC.Length);

        tilesC = updatedIndex + tilesC;
        GameTileInstance gameTile = Instantiate(gameTilePrefab, Vector3.zero, Quaternion.identity) as GameTileInstance;
        gameTile.gameTile = tile;
        gameTile.size = size;
        gameTile.xmlPath = tile.tileXDName;
        gameTile.gameObject.transform.parent = currColumnGrid.transform; 
        gameTile.transform.localScale = Vector3.one;
        if (size != GameTileInstance.Size.small)
        {
            // The extra 0 makes 000003_0BIG-Tile and 000003_0EMPTY-Tile sort ordinally before
            // 000003_SMALL-Tile.
            gameTile.gameObject.name = tilesC + "_0" + size.ToString().ToUpper() + "-Tile";
        }
        else
        {
            gameTile.gameObject.name = tilesC + "_" + size.ToString().ToUpper() + "-Tile";
        }
        gameTile.Setup();

        tilesInColumnCount++;
    }

    public void Clear(Transform dashBTrans)
    {
        // Children are collected first, because destroying them while iterating the Transform
        // would change what is being walked.
        List<GameObject> toDestroy = new List<GameObject>();

        foreach (Transform t in dashBTrans)
        {
            toDestroy.Add(t.gameObject);
        }

        toDestroy.ForEach(o => DestroyImmediate(o));
    }

    private void SetScreenOrientation()
    {
    }

    private void ToggleDeleteMode(bool toggled)
    {
        // DontRequireReceiver lets children without a ToggleToggleAbility handler ignore the
        // message.
        BroadcastMessage("ToggleToggleAbility", toggled, SendMessageOptions.DontRequireReceiver);

        UpdateTileToDeleteLabel(0);
    }

    public void ConfirmDeletion()
    {
        // Zeroed before the broadcast, so anything that raises it during DeleteTile holds off
        // ReloadDashboard.
        nInDeletion = 0;
        BroadcastMessage("DeleteTile", SendMessageOptions.DontRequireReceiver);

        _deleteMode = false;
        StartCoroutine(ReloadDashboard());
    }

    /// <summary>
    /// Waits 0.05 s, then one frame at a time while nInDeletion &gt; 0. Destroy is deferred to the
    /// end of the frame, but Init lays out in this same frame, and its Clear removes those children
    /// at once.
    /// </summary>
    IEnumerator ReloadDashboard()
    {
        yield return new WaitForSeconds(0.05f);

        KeychainWrapper.Log("Waited enough, nwr ReloadDashboard");

        while (nInDeletion > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        
        nInDeletion = -1;
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        KeychainWrapper.Log("RE INIT DASHBOARD");

        StartCoroutine(Init());
    }

    public void CancelDeletMode()
    {
        StartCoroutine(CancelDM());
    }

    /// <summary>
    /// Leaves delete mode after 0.05 s; the setter then broadcasts the change and hides the label.
    /// </summary>
    IEnumerator CancelDM()
    {
        yield return new WaitForSeconds(0.05f);
        _deleteMode = false;
    }

    /// <summary>
    /// Takes a change in selection. Entering delete mode (i = 0, deleteC = -1) shows the
    /// single-item text. Then +1 moves deleteC from -1 to 0 to 1, another +1 gives 2 and the plural
    /// text, and two -1 calls reach 0, which cancels delete mode and resets deleteC to -1.
    /// </summary>
    public void UpdateTileToDeleteLabel(int i)
    {
        if (i == 0 && deleteC == -1)
        {
            tileSelectedLabel.transform.parent.parent.gameObject.SetActive(true);
            tileSelectedLabel.text = 1 + " " + LocalizationService.GetString("singleContainerSelectedToRemove");
        }

        if (_deleteMode)
        {
            if (deleteC < 0 && i > 0)
                deleteC = 0;
            deleteC += i;

            if(deleteC > 0)
            {
                tileSelectedLabel.transform.parent.parent.gameObject.SetActive(true);

                tileSelectedLabel.text = (deleteC == 1)
                    ? 1 + " " + LocalizationService.GetString("singleContainerSelectedToRemove")
                    : deleteC + " " + LocalizationService.GetString("multiContainerSelectedToRemove");
            }
            else if (deleteC == 0)
            {
                CancelDeletMode();
                deleteC = -1;
            }

           
        }  
        else
        {
            tileSelectedLabel.transform.parent.parent.gameObject.SetActive(false);
            deleteC = -1;
        }
    }

    public void Quit()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
}
