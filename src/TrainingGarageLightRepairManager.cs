/*
 * Builds and runs a rotate-the-wires puzzle in which a battery must be joined to a lamp across a
 * grid of wire tiles. Start hooks up the switch input, then Initialize asks LightBoardGraph for a
 * path and fills each grid cell with a WireTile: path cells get the right shape, other cells get
 * random shapes. Clicking the switch or swiping down on it runs TestConfiguration, which turns
 * every tile off and floods current outward from the battery with ScoutElectricity. Reaching the
 * lamp starts EndingSequence, which records the fix in TrainingGarageRegistry and loads the next
 * scene; a miss flickers the lamp and hands control back to the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TrainingGarageLightRepairManager : MonoBehaviour
{
    /// <summary>
    /// Caps how many four-way X tiles InstantiateWire may create, counting the lamp tile, which is
    /// also built as an X.
    /// </summary>
    private const int MAX_X_CABLES = 3;

    #region ObjectsBinding
    public SpotLightSimulator spotLight;
    public SpriteRenderer targetLight;
    public WireTile wireI;
    public WireTile wireL;
    public WireTile wireX;
    public GameObject lightCableW;
    public GameObject lightCableSW;
    public GameObject lightCableSE;
    public GameObject lightCableE;
    public Transform[] checkerboardCells;
    public WireTile[] batteries;
    public GameObject[] lightCables;
    public ClickListener battterySwitch;
    public SpriteRenderer batterySwitchFill;
    public GameObject batterySwitchGrip;
    public SwipeHandler swipeHandler;
    public GameObject winVFX;
    public GameObject sparks;
    public Collider2D blockingScreen;
    public SpriteRenderer[] coffer;

    public AudioClip click;
    public AudioClip lampOn;
    public AudioClip zoomIn;
    public AudioClip zoomOut;
    #endregion


    /// <summary>
    /// Raised by InstantiateWire for every X tile, so the cap in Initialize covers both filler
    /// cells and path cells.
    /// </summary>
    private int xCables = 0;
    private Transform wiresContainer = null;
    /// <summary>
    /// One slot per cell, indexed row * GRID_SIZE + column; cells with no checkerboard transform,
    /// and off-path cells in the central 2..3 block, stay null.
    /// </summary>
    private WireTile[] checkerboardWires = new WireTile[0];
    /// <summary>
    /// Row and column of the battery tile, where ScoutElectricity starts each test.
    /// </summary>
    private int[] batteryPosition = new int[2];
    private int[] lightPosition = new int[2];
    /// <summary>
    /// True while a test runs; click and swipe handlers ignore input until a failed test clears it,
    /// and after a win it stays set.
    /// </summary>
    private bool scouting = false;

    private enum Wire
    {
        X = 0,
        L = 1,
        I = 2
    }

    /// <summary>
    /// Battery opening per corner, two entries each: even index for a horizontal first step, odd
    /// for a vertical one. Vectors are (row offset, column offset); corner 0 at row 0, column 0
    /// opens (0,1) or (1,0).
    /// </summary>
    private readonly Vector2[] batteryVector = new Vector2[]{
        new Vector2( 0,1), new Vector2( 1,0), new Vector2(0,-1), 
        new Vector2( 1,0), new Vector2( 0,1), new Vector2(-1, 0),
        new Vector2( 0,-1),new Vector2( -1,0)
    };
    /// <summary>
    /// Single opening for the lamp tile, chosen by GetValidTargetWire, in the same (row, column)
    /// offset form as the battery vectors.
    /// </summary>
    private readonly Vector2[] lightVector = new Vector2[]{
        new Vector2( 0,-1), new Vector2( 0,-1), new Vector2(1,0), 
        new Vector2( 1,0), new Vector2( 0, 1), new Vector2(0, 1)
    };

    /// <summary>
    /// Held so EndingSequence can poll the async scene load and activate it once the closing
    /// animation ends.
    /// </summary>
    AsyncOperation load = null;

    /// <summary>
    /// The switch bounce is a looping tween named "HitMe!", which TestConfiguration stops by that
    /// name; swipe input is wired up only when a switch is present.
    /// </summary>
    void Start()
    {
        try
        {
            // Tints the body sprites with the active car's colour; the empty catch lets the scene
            // carry on if the registry has no active car.
            foreach (SpriteRenderer r in coffer)
                r.color = TrainingGarageRegistry.activeCarPrefab.carColor;
        }
        catch { }
        if (battterySwitch != null)
        {
            iTween.PunchPosition(battterySwitch.gameObject, iTween.Hash("name", "HitMe!", "time", 1f, "delay", 0.5f, "y", 0.1f, "easetype", iTween.EaseType.easeOutBounce, "looptype", iTween.LoopType.loop));
            battterySwitch.OnElementClicked += HandleClick;

            if (swipeHandler != null)
                swipeHandler.OnSwipe += HandleSwipes;
        }

        Initialize();


        if (this.zoomOut != null)
        {
            AudioSource.PlayClipAtPoint(zoomOut, Vector3.zero);
        }
        // Tweens the spotlight aperture from 0 to 1 through SetAperture after half a second,
        // opening the view on the board.
        iTween.ValueTo(this.gameObject, iTween.Hash("time", 0.5f, "delay", 0.5f, "from", 0f, "to", 1f, "onupdate", "SetAperture"));
    }



    /// <summary>
    /// Lays out the whole board once. Each non-null cell is either off the path (random shape), the
    /// battery (Source), the lamp (Target) or a middle path cell, whose shape and links come from
    /// its neighbours on the path.
    /// </summary>
    void Initialize()
    {
        LightBoardGraph g = new LightBoardGraph();
        LightBoardNode[] path = g.FindPath();

        int indexcheck = -1;
        int calculatedArrayPosition = 0;
        checkerboardWires = new WireTile[36];
        for (int i = 0; i < TrainingGarageRegistry.GRID_SIZE; i++)
            for (int j = 0; j < TrainingGarageRegistry.GRID_SIZE; j++)
            {
                calculatedArrayPosition = i * TrainingGarageRegistry.GRID_SIZE + j;
                if (checkerboardCells[calculatedArrayPosition] == null)
                {
                    checkerboardWires[calculatedArrayPosition] = null;
                    continue;
                }
                // IndexOf gives this cell's position along the path, or -1 when the cell is off
                // it.
                indexcheck = System.Array.IndexOf(path, new LightBoardNode(i, j, TrainingGarage.TileType.Null));
                if (indexcheck == -1)
                {
                    // Off-path cells in the central 2x2 block are left empty.
                    if ((i == 2 || i == 3) && (j == 2 || j == 3))
                        continue;
                    checkerboardWires[calculatedArrayPosition] = InstantiateWire(xCables < MAX_X_CABLES && (UnityEngine.Random.Range(-1, 10) < 0) ? Wire.X : UnityEngine.Random.Range(0, 2) == 0 ? Wire.L : Wire.I, i, j);
                    continue;
                }
                switch (path[indexcheck].type)
                {
                    case TrainingGarage.TileType.Source:
                        {
                            batteryPosition[0] = path[indexcheck].row;
                            batteryPosition[1] = path[indexcheck].column;

                            // Picks one of four preset battery objects from the cell, which is
                            // treated as a grid corner: row 0 gives 0 or 1, any other row gives 2
                            // or 3, and column 0 gives the lower index of each pair.
                            int batteryIndex = 0;
                            if (i == 0)
                                batteryIndex = j == 0 ? 0 : 1;
                            else
                                batteryIndex = j == 0 ? 2 : 3;
                            for (int x = 0; x < batteries.Length; x++)
                            {
                                if (x != batteryIndex)
                                {
                                    Destroy(batteries[x].gameObject);
                                    continue;
                                }
                                // When the next path node is in the same row, the path leaves
                                // sideways, so the vertical lead is removed and the even vector is
                                // used. For corner 1 that is batteryVector[2] = (0,-1), one column
                                // to the left.
                                if (path[indexcheck + 1].row == i)
                                {
                                    Destroy(batteries[x].batteryWireVertical);
                                    // Every orientation holds the same single opening, so rotating
                                    // the battery never changes its link.
                                    batteries[x].o0 = batteries[x].o90 = batteries[x].o180 = batteries[x].o270 = new Vector2[] { batteryVector[2 * batteryIndex] };
                                    checkerboardWires[calculatedArrayPosition] = batteries[x];
                                    checkerboardWires[calculatedArrayPosition] = batteries[x];
                                }
                                else
                                {
                                    Destroy(batteries[x].batteryWireSide);
                                    batteries[x].o0 = batteries[x].o90 = batteries[x].o180 = batteries[x].o270 = new Vector2[] { batteryVector[2 * batteryIndex + 1] };
                                    checkerboardWires[calculatedArrayPosition] = batteries[x];
                                    checkerboardWires[calculatedArrayPosition] = batteries[x];
                                }
                            }
                            checkerboardWires[calculatedArrayPosition].row = i;
                            checkerboardWires[calculatedArrayPosition].column = j;
                            checkerboardWires[calculatedArrayPosition].name = "Battery";
                            break;
                        }
                    case TrainingGarage.TileType.Target:
                        {
                            lightPosition[0] = path[indexcheck].row;
                            lightPosition[1] = path[indexcheck].column;
                            // The lamp tile is an X whose own sprites are hidden and later
                            // deleted; only its chosen cable stays visible.
                            checkerboardWires[calculatedArrayPosition] = InstantiateWire(TrainingGarageLightRepairManager.Wire.X, i, j, TrainingGarage.TileType.Target);
                            foreach (Renderer r in checkerboardWires[calculatedArrayPosition].GetComponentsInChildren<Renderer>())
                                r.enabled = false;
                            // For example, a lamp at row 3, column 2 reached from a node in the
                            // same row gives index 1, an opening toward column 1; rows other than
                            // 2 and 3 are not mapped.
                            int cableIndex = GetValidTargetWire(path);
                            checkerboardWires[calculatedArrayPosition].o0 = checkerboardWires[calculatedArrayPosition].o90 = checkerboardWires[calculatedArrayPosition].o180 = checkerboardWires[calculatedArrayPosition].o270 = new Vector2[] { lightVector[cableIndex] };
                            checkerboardWires[calculatedArrayPosition].name = "Lamp";
                            for (int x = 0; x < lightCables.Length; x++)
                                if (x != cableIndex)
                                    Destroy(lightCables[x]);
                            // DestroyImmediate is used because Destroy waits until the end of the
                            // frame, and FindLightenedWires below would still pick up the old
                            // children.
                            List<Transform> t = new List<Transform>(checkerboardWires[calculatedArrayPosition].GetComponentsInChildren<Transform>());
                            t.ForEach(delegate (Transform c)
                            {
                                if (c.gameObject.GetInstanceID() != checkerboardWires[calculatedArrayPosition].gameObject.GetInstanceID())
                                    DestroyImmediate(c.gameObject);
                            });
                            // The kept cable becomes the lamp's child, so its sprites whose names
                            // contain "light" are the ones FindLightenedWires picks up and lights.
                            lightCables[cableIndex].transform.parent = checkerboardWires[calculatedArrayPosition].transform;
                            checkerboardWires[calculatedArrayPosition].FindLightenedWires();
                            break;
                        }
                    default:
                        {
                            // Middle path cells get the shape the path needs unless the 1-in-11 X
                            // roll wins; linksNeeded holds the offsets to the previous and next
                            // path nodes.
                            checkerboardWires[calculatedArrayPosition] = InstantiateWire(xCables < MAX_X_CABLES && (UnityEngine.Random.Range(-1, 10) < 0) ? Wire.X : GetWireNeeded(path, indexcheck), i, j);
                            Vector2[] linksNeeded =
                            {
                            new Vector2(path [indexcheck - 1].row - path [indexcheck].row, path [indexcheck - 1].column - path [indexcheck].column),
                            new Vector2 (path [indexcheck + 1].row - path [indexcheck].row, path [indexcheck + 1].column - path [indexcheck].column)
                        };
                            // GetRotation gives an orientation whose openings meet both
                            // neighbours; the difficulty blocks below decide whether the tile
                            // starts there.
                            Vector3 possibleSolution = checkerboardWires[calculatedArrayPosition].GetRotation(linksNeeded);
                            // Under difficulty B the first two tiles after the battery start
                            // solved (path indexes 1 and 2), under C only index 1, and from C
                            // upward every path tile starts a quarter turn away from that
                            // orientation.
                            if (TrainingGarageRegistry.lFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B)
                            {
                                if (indexcheck <= 2)
                                    checkerboardWires[calculatedArrayPosition].transform.eulerAngles = possibleSolution;
                            }
                            else if (TrainingGarageRegistry.lFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C)
                            {
                                if (indexcheck <= 1)
                                    checkerboardWires[calculatedArrayPosition].transform.eulerAngles = possibleSolution;
                            }
                            else
                            {
                                // Random.Range(-1, 1) yields -1 or 0, and Mathf.Sign returns 1 for
                                // 0, so the offset is -90 or +90 degrees.
                                possibleSolution.z += Mathf.Sign(UnityEngine.Random.Range(-1, 1)) * 90f;
                                checkerboardWires[calculatedArrayPosition].transform.eulerAngles = possibleSolution;
                            }
                            break;
                        }
                }
            }
    }






    #region EventsHandling

    void HandleClick(ClickListener sender)
    {
        if (scouting)
            return;
        StartCoroutine(TestConfiguration());
    }

    void HandleSwipes(Vector3 startPoint, float distance, SwipeHandler.SwipeDirection direction)
    {
        // Only downward swipes count, and only when no test is running.
        if (scouting || (direction != SwipeHandler.SwipeDirection.DownLeft && direction != SwipeHandler.SwipeDirection.Down && direction != SwipeHandler.SwipeDirection.DownRight))
            return;

        RaycastHit2D hit;

        Vector2 worldPoint = Camera.main.ScreenToWorldPoint(startPoint);
        // A linecast from the point to itself checks whether the swipe started over a collider on
        // the InputControls layer, which must be the switch.
        hit = Physics2D.Linecast(worldPoint, worldPoint, 1 << LayerMask.NameToLayer("InputControls"));
        if (hit && !scouting && hit.collider.gameObject.GetInstanceID() == battterySwitch.gameObject.GetInstanceID())
            StartCoroutine(TestConfiguration());
    }
    #endregion

    #region GamePlay

    TrainingGarageLightRepairManager.Wire GetWireNeeded(LightBoardNode[] path, int node)
    {
        return (path[node - 1].column == path[node + 1].column || path[node - 1].row == path[node + 1].row) ? Wire.I : Wire.L;
    }

    /// <summary>
    /// Index into both lightVector and lightCables; row 2 cells always open sideways, while row 3
    /// opens sideways or downward depending on whether the previous node shares its row.
    /// </summary>
    int GetValidTargetWire(LightBoardNode[] path)
    {
        int lastNode = path.Length - 1;
        if (path[lastNode].row == 2)
        {
            if (path[lastNode].column == 2)
                return 0;
            return 5;
        }
        if (path[lastNode].row == 3)
        {
            if (path[lastNode].column == 2)
                return path[lastNode - 1].row == path[lastNode].row ? 1 : 2;
            return path[lastNode - 1].row == path[lastNode].row ? 4 : 3;
        }
        return -1;
    }

    /// <summary>
    /// The shared container is created lazily on the first call and parents every spawned tile.
    /// </summary>
    WireTile InstantiateWire(Wire type, int i, int j, TrainingGarage.TileType tileType = TrainingGarage.TileType.Walkable)
    {
        if (wiresContainer == null)
            wiresContainer = new GameObject("Wires Container").transform;
        int arrayPosition = i * TrainingGarageRegistry.GRID_SIZE + j;
        WireTile t;
        switch (type)
        {
            case Wire.I:
                t = Instantiate(wireI, checkerboardCells[arrayPosition].position, Quaternion.identity) as WireTile;
                t.transform.rotation = Quaternion.Euler(Vector3.forward * 90 * UnityEngine.Random.Range(0, 2));
                break;
            case Wire.L:
                t = Instantiate(wireL, checkerboardCells[arrayPosition].position, Quaternion.identity) as WireTile;
                t.transform.rotation = Quaternion.Euler(Vector3.forward * 90 * UnityEngine.Random.Range(0, 4));
                break;
            default:
            case Wire.X:
                // Unknown wire types fall through to X and also count toward MAX_X_CABLES.
                xCables++;
                t = Instantiate(wireX, checkerboardCells[arrayPosition].position, Quaternion.identity) as WireTile;
                break;
        }
        t.row = i;
        t.column = j;
        t.transform.parent = wiresContainer;
        t.type = tileType;
        return t;
    }

    #endregion
    /// <summary>
    /// Locks input, throws the switch and tests the circuit; on failure it undoes the switch and
    /// unlocks, on success it hands over to EndingSequence and stays locked.
    /// </summary>
    IEnumerator TestConfiguration()
    {
        if (scouting)
            yield break;
        scouting = true;

        try
        {
            // Stops the bounce hint; the empty catch keeps the test going if the tween lookup
            // throws.
            iTween.StopByName(battterySwitch.gameObject, "HitMe!");
        }
        catch { }
        if (blockingScreen != null)
            blockingScreen.enabled = true;
        // Clearing every tile first matters because ScoutElectricity skips tiles that are already
        // on, so lit tiles left from an earlier test would cut the search short.
        TurnEverythingOff();
        if (click != null)
            AudioSource.PlayClipAtPoint(click, Vector3.zero);
        iTween.MoveTo(batterySwitchGrip, iTween.Hash("time", 0.15f, "islocal", true, "y", -0.2f, "easetype", iTween.EaseType.easeOutSine));
        yield return new WaitForSeconds(0.15f);
        batterySwitchFill.color = Color.green;


        if (ScoutElectricity(GetWireTile(batteryPosition[0], batteryPosition[1])))
        {
            yield return StartCoroutine(EndingSequence());
        }
        else
        {
            // Flickers the lamp twice so the player sees the circuit fail before the switch
            // springs back.
            targetLight.enabled = true;
            yield return new WaitForSeconds(0.1f);
            targetLight.enabled = false;
            yield return new WaitForSeconds(0.1f);
            targetLight.enabled = true;
            yield return new WaitForSeconds(0.05f);
            targetLight.enabled = false;
            yield return new WaitForSeconds(0.05f);
            yield return new WaitForSeconds(0.3f);
            TurnEverythingOff();
            if (sparks != null)
                Instantiate(sparks, batterySwitchGrip.transform.position, Quaternion.identity);
            if (click != null)
                AudioSource.PlayClipAtPoint(click, Vector3.zero);

            iTween.MoveTo(batterySwitchGrip, iTween.Hash("time", 0.15f, "islocal", true, "y", 0.2f, "easetype", iTween.EaseType.easeOutSine));
            yield return new WaitForSeconds(0.15f);
            batterySwitchFill.color = Color.red;

            scouting = false;
            if (blockingScreen != null)
                blockingScreen.enabled = false;
        }

    }

    #region Analyzer
    /// <summary>
    /// Depth-first flood fill: lights the tile, returns true at the Target, and otherwise recurses
    /// into each neighbour whose links contain the opposite direction and which is not yet on.
    /// Every branch is walked, so all connected wires light even after a hit.
    /// </summary>
    bool ScoutElectricity(WireTile source)
    {
        bool result = false;
        source.SetQuellaCosaCheEsceDallaBatteriaEAccendeLeCoseElettriche(true);
        if (source.type == TrainingGarage.TileType.Target)
            return true;
        //check if wires near become lightened
        foreach (Vector2 linkDirection in source.links)
        {
            WireTile candidate = GetWireTile(source.row + (int)linkDirection.x, source.column + (int)linkDirection.y);
            if (candidate == null)
                continue;
            // Matching requires both tiles to open toward each other: a (0,1) link needs (0,-1) on
            // the right-hand neighbour.
            if (System.Array.IndexOf(candidate.links, (-1) * linkDirection) > -1 && (!candidate.isON))
                result |= ScoutElectricity(candidate);
        }
        return result;
    }

    WireTile GetWireTile(int row, int column)
    {
        // Linear search over the grid; returns null off the board or at empty cells.
        return System.Array.Find(checkerboardWires, w => w != null && w.column == column && w.row == row);
    }
    #endregion





    /// <summary>
    /// Turns off the lamp sprite and every tile's lit sprites; battery tiles ignore the call.
    /// </summary>
    void TurnEverythingOff()
    {
        if (targetLight != null)
            targetLight.enabled = false;
        foreach (WireTile w in checkerboardWires)
            if (w != null)
                w.SetQuellaCosaCheEsceDallaBatteriaEAccendeLeCoseElettriche(false);
    }


    IEnumerator EndingSequence()
    {
        #region Performance
        // With allowSceneActivation false, Unity's async load stops at 0.9 progress until
        // activation is allowed again at the end.
        load = Application.LoadLevelAsync("TrainingGarageZoomRoom");
        load.allowSceneActivation = false;
        load.priority = 1;
        foreach (WireTile tile in checkerboardWires)
        {
            if (tile == null)
                continue;
            // Removing every tile collider stops further clicks on tiles while the win plays.
            List<Collider2D> colliders = new List<Collider2D>(tile.GetComponentsInChildren<Collider2D>());
            colliders.ForEach(delegate (Collider2D c)
           {
               if (c != null)
                   Destroy(c);
           });
        }

        System.GC.Collect();
        #endregion

        // Marks the light repair as fixed in the shared registry before the effects play.
        TrainingGarageRegistry.zoomRoomTarget = TrainingGarage.Game.None;
        TrainingGarageRegistry.troubles.Remove(TrainingGarage.Game.LightRepair);
        TrainingGarageRegistry.fixedTroubles.Add(TrainingGarage.Game.LightRepair);

        if (targetLight != null)
            targetLight.enabled = true;
        if (lampOn != null)
        {
            AudioSource.PlayClipAtPoint(lampOn, Vector3.zero);
            yield return new WaitForSeconds(0.5f);
        }
        if (winVFX != null)
            Instantiate(winVFX, Vector3.up * 0.25f, Quaternion.identity);
        yield return new WaitForSeconds(1.5f);

        if (this.zoomIn != null)
        {
            AudioSource.PlayClipAtPoint(zoomIn, Vector3.zero);
        }
        iTween.ValueTo(this.gameObject, iTween.Hash("time", 0.5f, "from", 1f, "to", 0f, "onupdate", "SetAperture"));
        yield return new WaitForSeconds(0.65f);
        // Waits for the load to reach its held 0.9 mark before letting the scene switch.
        while (load.progress < 0.9f)
            yield return new WaitForEndOfFrame();
        load.allowSceneActivation = true;
    }
    /// <summary>
    /// Called by iTween each frame during the aperture tweens; does nothing when no spotlight is
    /// bound.
    /// </summary>
    void SetAperture(float aperture)
    {
        if (spotLight == null)
            return;
        spotLight.aperture = aperture;
    }
}
