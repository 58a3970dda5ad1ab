/*
 * Controls the bucket game editor. It keeps a fixed list of Bucket objects and moves them through
 * states: one in Add as the next editable slot, unused ones in Blank, and named ones in Empty or
 * Filled. UI callbacks select, name, color and remove buckets, reorder them on screen, and check
 * the minimum count. The game is then written as an XML tile file under Registry.gamesXMLDir. The
 * static instance is set in Awake and cleared in OnDestroy. Other editor scripts reach
 * selectedBucket through that instance, so it is only valid while this scene is loaded.
 */
using UnityEngine;
using System.Collections;
using ArabicSupport;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml.XPath;

public class BucketEditorCtrl : MonoBehaviour 
{
    public static BucketEditorCtrl instance = null;
    public List<Bucket> buckets;
    public UIButton saveBtn;
    private string bucketXmlFilename;
    private Bucket _currentBucket;
    private bool atLeastOne, loadingNext;
    private string _bucketTitle = string.Empty;

    public int minimumBuckets = 2;
    #region Unity callbacks

    private void Awake()
    {
        instance = this;
        // Camera captures in this editor use the PIC_MB_B_ prefix and 312x234 pictures.
        DorriBexCameraModule.prefix = "PIC_MB_B_";
        DorriBexCameraModule.picWidth = 312;
        DorriBexCameraModule.picHeight = 234;
        Init();
    }
    private void Update()
    {

    }
    private void OnDestroy()
    {
        instance = null;
    }
    #endregion
    #region Properties
    /// <summary>
    /// The getter fills an empty title from the UI field through its own setter. On Arabic devices
    /// the text is shaped, and the end-screen label is refreshed with the title in place of
    /// $$GAMETITLE$$.
    /// </summary>
    public string bucketTitle
    {
        get 
        {
            if (string.IsNullOrEmpty(_bucketTitle))
                bucketTitle = BucketUIManager.instance.chosenTitle.value;
            return _bucketTitle;
        }
        set
        {
            if (Registry.applicationLanguage == SystemLanguage.Arabic)
                _bucketTitle = ArabicFixer.Fix(value);
            else
                _bucketTitle = value;
            BucketUIManager.instance.endSequenceNameLbl.text = LocalizationService.GetString("MBScreationNewTileAlert").Replace("$$GAMETITLE$$", _bucketTitle);
        }
    }
    /// <summary>
    /// The getter returns the first bucket whose toggle is on. If none is on it keeps the cached
    /// bucket, and it only falls back to the first Add-state bucket when nothing is cached. The
    /// setter also updates every toggle and reopens the Bucket image grid when that tab is active.
    /// </summary>
    public Bucket selectedBucket
    {
        get 
        {
            foreach (var b in buckets)
                if (b.bucketToggle != null) 
                    if (b.bucketToggle.value)
                    {
                        _currentBucket = b;
                        break;
                }
            if (_currentBucket == null)
                foreach (var b in buckets)
                    if (b.bucketState == Bucket.BucketState.Add)
                    {
                        _currentBucket = b;
                        break;
                    }
            return _currentBucket; 
        }
        set 
        {
            _currentBucket = value;
            ToggleBucket(_currentBucket);
            if (MBBImagesScrollviewCtrl.instance.currToggleTag.ToLower() == "bucket" && !_currentBucket.IsStillASlot())
                MBBImagesScrollviewCtrl.instance.ShowGrid("Bucket");
        }
    }
    #endregion
    /// <summary>
    /// The first bucket starts as the add slot and all others start Blank.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < buckets.Count; i++)
            if (i == 0) buckets[i].ChangeState(Bucket.BucketState.Add);
            else buckets[i].ChangeState(Bucket.BucketState.Blank);
    }

    /// <summary>
    /// Promotes only the first Blank bucket, so one new add slot appears at a time.
    /// </summary>
    public void AddBucket()
    {
        foreach (var b in buckets)
        {
            if (b.bucketState == Bucket.BucketState.Blank) 
            { 
                b.ChangeState(Bucket.BucketState.Add); 
                break; 
            }
        }
    }

    /// <summary>
    /// Example with A,B,C,D at positions p0..p3, removing B: A stays at p0, B moves to p3, C to p1
    /// and D to p2. The list becomes A,C,D,B, and selection goes to GetLastAvailable(1), which
    /// checks A first. If no bucket was in Add state, the removed bucket becomes the add slot.
    /// </summary>
    public void RemoveCurrBucket()
	{
        MBBPopupMgr.instance.HideAll();
        _currentBucket.Reset();
        BucketSoundMgr.instance.PlayDelete();
        bool visibleBucket = false;
        List<Vector3> bucketPosOrder = new List<Vector3>();
        for (int i = 0; i < buckets.Count; i++)
        {
            bucketPosOrder.Add(buckets[i].transform.position);
            if (buckets[i].bucketState == Bucket.BucketState.Add)
                visibleBucket = true;
        }
        if (!visibleBucket)
            _currentBucket.ChangeState(Bucket.BucketState.Add);
		int foundIndex = -1;
        for (int i = 0; i < buckets.Count; i++)
        {
            // Panel depth comes from each bucket's index before the reorder.
            buckets[i].gameObject.GetComponent<UIPanel>().depth = 10 * i;
            if (buckets[i].GetInstanceID() == _currentBucket.GetInstanceID())
            {
                foundIndex = i;
                buckets[foundIndex].Move(bucketPosOrder[bucketPosOrder.Count - 1]);
            }
            else if (foundIndex != -1 && i > 0)
            {
                buckets[i].Move(bucketPosOrder[i - 1]);
            }
        }
        // Appending before RemoveAt keeps the bucket in the list. It removes the entry at
        // foundIndex, leaving the copy at the end.
        buckets.Add(buckets[foundIndex]);
        buckets.RemoveAt(foundIndex);
        selectedBucket = GetLastAvailable(foundIndex);
    }

    public void CheckBucketName()
    {
        bool valid = true;
        // Stored names are shaped for Arabic, so the typed name is shaped before the comparison.
        string bucketName = MBBPopupMgr.instance.inputBucketName.value;
        if (Registry.applicationLanguage == SystemLanguage.Arabic)
            bucketName = ArabicFixer.Fix(bucketName, true, true);
        foreach (var b in buckets)
        {
            // Only other buckets are compared, so keeping a bucket's own name is accepted.
            if (b.GetInstanceID() != selectedBucket.GetInstanceID() &&
                b.bucketName == bucketName)
            {
                valid = false;
                break;
            }
        }
        if (valid)
        {
            // The first time a bucket is named, it leaves its unset state as Empty and the next
            // Blank bucket becomes the add slot.
            if (!selectedBucket.HasBeenSet())
            {
                selectedBucket.ChangeState(Bucket.BucketState.Empty);
                AddBucket();
            }
            // Self-assignment runs the setter again, so the toggles match this bucket and the
            // image grid is refreshed.
            selectedBucket = selectedBucket;
            selectedBucket.SetName(bucketName);
            selectedBucket.SetColor(MBBPopupMgr.instance.bucketColorToggleGO);

            MBBPopupMgr.instance.ResetEditPopup();
            MBBPopupMgr.instance.HideAll();
            // The first valid name enables the image bar and switches on its first toggle, once
            // per editor session.
            if (!atLeastOne)
            {
                atLeastOne = true;
                MBBImagesScrollviewCtrl.instance.EnableToggles();
                MBBImagesScrollviewCtrl.instance.imagesBarToggles[0].SwitchToggle(true);
            }
        }
        else
            MBBPopupMgr.instance.bucketNameWarning.alpha = 1f;

    }
    /// <summary>
    /// True only when at least minimumBuckets buckets are Filled and every bucket that is not still
    /// a slot is Filled. With a minimum of 2, two Filled plus one Empty non-slot bucket gives
    /// false.
    /// </summary>
    public bool CheckMinimumBuckets()
    {
        int filled = 0;
        int exists = 0;
        foreach (var b in buckets)
        {
            if (b.bucketState == Bucket.BucketState.Filled)
                filled += 1;
            if (!b.IsStillASlot())
                exists += 1;
        }
        if (filled >= minimumBuckets && filled == exists)
            return true;
        return false;
    }
	/// <summary>
	/// Returns 0 when the bucket is not in the list, the same as for the first bucket.
	/// </summary>
	public int GetBucketIndex(Bucket b)
	{
        int index = 0;
		for (int i = 0; i < buckets.Count; i++)
            if (buckets[i].GetInstanceID() == b.GetInstanceID())
                index = i;
        return index;
	}

    /// <summary>
    /// Strictly more than minimumBuckets set buckets are needed. With a minimum of 2, three set
    /// buckets show the buttons and two do not.
    /// </summary>
    public bool CanShowRemoveButtons()
    {
        int bucketsWithContent = 0;
        for (int i = 0; i < buckets.Count; i++)
        {
            if (buckets[i].HasBeenSet())
                bucketsWithContent += 1;
        }
        return (bucketsWithContent > minimumBuckets) ? true : false;
    }
    /// <summary>
    /// Looks backward from currBI - 1 for a bucket that is not still a slot, then from the end of
    /// the list. It then falls back to the last Add-state bucket, and returns null if all three
    /// searches fail.
    /// </summary>
    public Bucket GetLastAvailable(int currBI)
    {
        Bucket b = null;
        if (currBI > 0)
        {
            for (int i = currBI - 1; i >= 0; i--)
            {
                if (!buckets[i].IsStillASlot())
                {
                    b = buckets[i];
                    break;
                }
            }
        }
        if (b == null)
        {
            for (int i = buckets.Count - 1; i >= 0; i--)
            {
                if (!buckets[i].IsStillASlot())
                {
                    b = buckets[i];
                    break;
                }
            }
        }
        if (b == null)
        {
            for (int i = buckets.Count - 1; i >= 0; i--)
            {
                if (buckets[i].bucketState == Bucket.BucketState.Add)
                {
                    b = buckets[i];
                    break;
                }
            }
        }
        return b;
    }
    public void ToggleBucket(Bucket buck)
    {
        foreach (var b in buckets)
        {
            // optionCanBeNone is relaxed first so other toggles can be switched off. The chosen
            // one is locked on so it cannot be unchecked.
            b.bucketToggle.optionCanBeNone = true;
            if (b.GetInstanceID() == buck.GetInstanceID())
            {
                b.bucketToggle.optionCanBeNone = false;
                b.bucketToggle.value = true;
            }
            else
            {
                b.bucketToggle.optionCanBeNone = true;
                b.bucketToggle.value = false;
            }
        }
    }
    public void SetCurrentBucketName()
    {
        selectedBucket.SetName(UIInput.current.value);
    }
    public void SetCurrentBucketColor()
    {
        selectedBucket.SetColor(UIButton.current.GetComponent<UISprite>().color);
    }

    #region Serialize
	public void SaveSequence()
	{
		SaveBucketXml();
	}
	
    private void SaveBucketXml()
	{
        // The XML is built by string concatenation. Labels and bucket names pass through
        // ContainerRegistry.EncodeXml, and image names are written as they are.
        string toWrite = "<?xml version='1.0'?>\n<tile>\n";
        // Seconds since 1970, cast to int; used as the timestamp and in the file
        // name.
        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
        int currTime = (int)t.TotalSeconds;
        toWrite += "\t<tile_data>\n"
            + "\t\t<game>DorriBex</game>\n"
            + "\t\t<type>Content</type>\n"
            + "\t\t<label>" + ContainerRegistry.EncodeXml(bucketTitle) + "</label>\n"
            + "\t\t<image_id>bucket</image_id>\n"
            + "\t\t<timestamp>" + currTime + "</timestamp>\n"
            + "\t\t<startscounter>1</startscounter>\n"
            + "\t\t<event>BucketPlayer</event>\n"
            + "\t</tile_data>\n"
            + "\t<game_data>\n";

        for (int i = 0; i < buckets.Count; i++)
        {
            Bucket b = buckets[i];
            // Only Filled buckets are saved. Each color channel is written with the invariant
            // culture and joined by '#', so the decimal separator is a dot on every locale.
            if (b.HasBeenFilled())
            {
                toWrite += "\t\t<bucket>\n"
                + "\t\t\t<name>" + ContainerRegistry.EncodeXml(b.bucketName) + "</name>\n"
                + "\t\t\t<color>" + b.color.r.ToString(CultureInfo.InvariantCulture) + "#" + b.color.g.ToString(CultureInfo.InvariantCulture) + "#" + b.color.b.ToString(CultureInfo.InvariantCulture) + "</color>\n"
                + "\t\t\t<contents>\n";
                for (int j = 0; j < b.bucketContents.Count; j++)
                    toWrite += "\t\t\t\t<image type='" + b.bucketContentsTags[j].ToLower() + "'>" + b.bucketContents[j].name + "</image>\n";
                toWrite += "\t\t\t</contents>\n"
                    + "\t\t</bucket>\n";
            }
        }

        toWrite += "\t</game_data>\n</tile>";
        string path = string.Empty;
        // The file name is fixed on the first save, so later saves in the same editor session
        // overwrite the same file.
        if (bucketXmlFilename == null)
			bucketXmlFilename = "MBB_0000" + currTime + ".xml";
        path = Registry.gamesXMLDir + bucketXmlFilename;
        File.WriteAllText(path, toWrite);
        BucketRegistry.bucketToPlayXmlPath = path;		
        ScreenMgr.instance.ShowFinalScreen();
	}
    
    public void PlayCreatedGame()
    {
        BucketUIManager.instance.HideOutButtonsOnClick();
        if (!loadingNext)
        {
            Registry.currGameXMLPath = BucketRegistry.bucketToPlayXmlPath;
            StartCoroutine(LoadLevel("BucketPlayer"));
        }
    }
    public void RestartEditor()
    {
        BucketUIManager.instance.HideOutButtonsOnClick();
        if (!loadingNext)
            StartCoroutine(LoadLevel("BucketEditor"));
    }
    /// <summary>
    /// With scene activation held back, Unity stops load progress at 0.9. The loop waits for that
    /// point, pauses 0.65 s, then lets the scene switch. loadingNext blocks a second load
    /// meanwhile.
    /// </summary>
    IEnumerator LoadLevel(string levelName)
    {
        loadingNext = true;
        AsyncOperation levelLoad = Application.LoadLevelAsync(levelName);
        levelLoad.allowSceneActivation = false;
        while (levelLoad.progress < .90f)
            yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(.65f);
        loadingNext = false;
        levelLoad.allowSceneActivation = true;
        levelLoad = null;
    }

    #endregion
    /// <summary>
    /// When the host bridge reports the buckets mini game, leaving quits the application instead of
    /// returning to the dashboard.
    /// </summary>
    public void BackToMain()
    {
        if (MKBridge.instance.miniGame == "buckets")
            Quit();
        else
            Application.LoadLevel("ContainerDashboard");
    }

    public void Quit()
    {
        Application.Quit();
    }
}
