/*
 * Fills an NGUI grid with picture cards chosen by this object's tag: bucket textures, gallery
 * textures loaded from Resources, or photos read from the camera-roll folder. LoadPictures is the
 * entry point and either rebuilds the grid through LoadPics or only relayouts the children already
 * there. Camera-roll photos are paged: allCustomPicsPaths holds every known path and
 * availablePictures the loaded cards, both sorted by the same key, and UpdateLoadedCustomPics
 * loads the next or previous batch while evicting cards from the far end. Start must run before
 * LoadPictures, since it supplies the loading label that later steps use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;


public class ImagesView : MonoBehaviour
{
    #region PUBLIC_VARS
    /// <summary>
    /// Raised by DeletePictureFromStorage once the file, its card and its path are removed and a
    /// refresh has been started.
    /// </summary>
    public delegate void OnPictureDeleted();

    public GalleryPicture picPrefab;
    public MBFScrollviewCard flashPicPrefab;
    public BucketContent bucketPicPrefab;
    public GameObject contentPrefab;
    public GameObject emptyCardPrefab;
    public GameObject loaderPrefab;
    public UIGrid picturesGrid;
    public UIButton cameraButton;
    public OnPictureDeleted onPictureDeleted;

    /// <summary>
    /// Cap for camera-roll cards; a load evicts one first once the pool holds MAX_POOLABLE_PICS - 1
    /// cards, so starting empty at most that many stay loaded (9 with the default 10).
    /// </summary>
    public int MAX_POOLABLE_PICS = 10;
    /// <summary>
    /// Full paths of every known camera-roll photo, kept sorted descending by the text after the
    /// last underscore; indexes into this list drive paging.
    /// </summary>
    public List<string> allCustomPicsPaths = new List<string>();
    /// <summary>
    /// Loaded camera-roll cards, a window over allCustomPicsPaths sorted by the same key, so the
    /// first and last entries are the head and tail of that window.
    /// </summary>
    public List<GalleryPicture> availablePictures = new List<GalleryPicture>();
    #endregion PUBLIC_VARS

    #region PRIVATE_VARS

    /// <summary>
    /// Grid child count at the last LoadPictures, or the number of Resources gallery assets after
    /// LoadPics.
    /// </summary>
    private int picsAvailable;
    private UILabel loadingLbl;
    private UIScrollView scrollview;
    /// <summary>
    /// Set when a drag-triggered refresh starts and cleared only in onDragFinished, so one drag
    /// starts at most one refresh.
    /// </summary>
    private bool updating;
    #endregion PRIVATE_VARS

    #region UNITY_CALLS
    // Use this for initialization
    void Awake()
    {
        if (picturesGrid == null) { picturesGrid = GetComponentInChildren<UIGrid>(); }
        //Attach scrollview callbacks
        if (scrollview == null) { scrollview = GetComponentInParent<UIScrollView>(); }
        // Only the camera-roll grid pages on drag, through these scroll view callbacks.
        if (tag == "CustomPhotos")
        {
            scrollview.onDragRestricted += UpdateCustomPictures;
            scrollview.onDragFinished += () => { updating = false; KeychainWrapper.Log("ON DRAG FINISHED"); };
        }

        if(picPrefab == null)
        {
            KeychainWrapper.Log("No picture prefab has been assigned to the object!");
        }
    }

    void Start()
    {
        // The first controller instance found, in this order, supplies the label; LoadPictures and
        // the loaders use it without a null check, so one of them must exist first.
        if (MBBImagesScrollviewCtrl.instance != null)
        {
            loadingLbl = MBBImagesScrollviewCtrl.instance.loadingLabel;
        }
        else if (ImagesScrollviewCtrl.instance != null)
        {
            loadingLbl = ImagesScrollviewCtrl.instance.loadingLabel;
        }
        else if (MBFImagesScrollviewCtrl.instance != null)
        {
            loadingLbl = MBFImagesScrollviewCtrl.instance.loadingLabel;
        }
    }

    void OnApplicationPause(bool pauseStatus) 
    {
        // Re-checks camera permission only when the app is paused, not when it resumes.
        if (tag == "CustomPhotos" && pauseStatus)
        {
            StartCoroutine(CheckCameraPermission());
        }
    }
    #endregion UNITY_CALLS

    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Entry point for showing this tag's grid; it hides the no-content label first so a fresh
    /// Bucket load decides it again.
    /// </summary>
    public void LoadPictures()
    {
        //Stop LoadingLabel if active
        loadingLbl.gameObject.SetActive(false);
        //Stop noContentLabel active
        if (MBBImagesScrollviewCtrl.instance != null) { MBBImagesScrollviewCtrl.instance.noContentLabel.enabled = false; }

        // && binds tighter than ||, so Bucket and CustomPhotos always reload, other tags reload
        // only on an empty grid, and Numbers never reloads.
        picsAvailable = picturesGrid.transform.childCount;

        //Image Bucket images section
        if (picsAvailable == 0 && tag != "Numbers" ||
        tag == "Bucket" || tag == "CustomPhotos")
        {
            UIAnchor contentAnchor = picturesGrid.GetComponent<UIAnchor>();
            // The reload path offsets the anchor by 280 in x; the relayout path keeps whatever
            // offset is already set.
            contentAnchor.pixelOffset = new Vector2(280, 0);
            contentAnchor.enabled = true;
            loadingLbl.gameObject.SetActive(true);
            StartCoroutine(LoadPics(tag));
        }
        else
        {
            KeychainWrapper.Log("[Refresh] : " + tag);
            UIAnchor contentAnchor = picturesGrid.GetComponent<UIAnchor>();
            contentAnchor.enabled = true;

            picturesGrid.repositionNow = true;
            picturesGrid.Reposition();

            // Turning the grid off now and back on at the end of the frame makes its widgets go
            // through OnEnable again with the new layout.
            picturesGrid.gameObject.SetActive(false);
            StartCoroutine(EnableGridAfterOneFrame());
        }
    }

    IEnumerator EnableGridAfterOneFrame()
    {
        yield return new WaitForEndOfFrame();
        picturesGrid.gameObject.SetActive(true);
    }

    public void ShowLoadingLabel()
    {
        loadingLbl.gameObject.SetActive(true);
    }

    public void HideLoadingLabel()
    {
        loadingLbl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Registers a new camera-roll path and refreshes; a card for it is made only if the path falls
    /// in the window that UpdateLoadedCustomPics loads.
    /// </summary>
    public void AddCustomPicture( Texture2D picture, string picturePath )
    {
        // Bare file names get the folder prefix so they compare equal to the full paths read from
        // storage.
        if (!picturePath.Contains(Registry.cameraRollPath))
        {
            picturePath = Registry.cameraRollPath + picturePath;
        }
        if (!allCustomPicsPaths.Contains(picturePath))
        {
            allCustomPicsPaths.Add(picturePath);
        }
        // The key is compared as text: for ..._MBF_20.jpg and ..._MBF_3.jpg the keys are 20.jpg
        // and 3.jpg, and 3.jpg comes first when descending.
        allCustomPicsPaths = allCustomPicsPaths.OrderByDescending(p => p.Substring(p.LastIndexOf("_") + 1)).ToList();
        StartCoroutine(UpdateLoadedCustomPics());
    }

    /// <summary>
    /// Makes one card for a path, reading the file when no texture is given; append puts it after
    /// the last child, otherwise at sibling index 2, behind the first two children. A failed read
    /// drops the path from both lists, which the paging loop notices by the shrinking path count.
    /// </summary>
    public IEnumerator LoadCustomPicture(string picturePath, bool append, Texture2D fileTexture = null)
    {
        if (fileTexture == null)
        {
            WWW fileAccess = new WWW("file://" + picturePath);
            yield return fileAccess;
            // The texture is read once: each read of WWW.texture makes a new one.
            if (!string.IsNullOrEmpty(fileAccess.error) || !fileAccess.isDone || (fileTexture = fileAccess.texture) == null)
            {
                KeychainWrapper.Log(fileAccess.error);
                fileAccess.Dispose();

                RemoveFromAvailable(picturePath, true);

                yield break;
            }
            fileAccess.Dispose();
        }

        GalleryPicture photo = Instantiate(picPrefab, Vector3.zero, Quaternion.identity) as GalleryPicture;
        photo.tag = "CustomPhotos";
        photo.transform.parent = picturesGrid.transform;
        if (append)
        {
            photo.transform.SetAsLastSibling();
        }
        else
        {
            photo.transform.SetSiblingIndex(2);
        }
        photo.transform.localPosition = Vector3.zero;
        photo.transform.localScale = Vector3.one;
        photo.path = picturePath;
        // The texture is named by the path with the camera-roll prefix cut off.
        fileTexture.name = photo.path.Substring(Registry.cameraRollPath.Length);
        photo.picture_UITexture.mainTexture = fileTexture;
        // For .../PIC_MBF_1234.jpg the card ends up named 1234 once the extension is stripped on
        // the next line.
        photo.name = photo.path.Substring(picturePath.LastIndexOf("_")+1);
        photo.name = photo.name.Replace(".jpg", string.Empty).Replace(".png", string.Empty).Replace(".jpeg", string.Empty);
        // Adds only if no picture with this path is listed yet; otherwise the new object is a
        // duplicate from another page-load and leaves the grid.
        if( availablePictures.Where( gp => gp.path == picturePath ).ToList().Count <= 0 )
        {
            availablePictures.Add(photo);
        }
        else
        {
            DestroyImmediate(photo.gameObject);
        }
        // Re-sorting by the same key as allCustomPicsPaths keeps head and tail matching the ends
        // of the loaded window, whichever side the card joined.
        availablePictures = availablePictures.OrderByDescending(gp => gp.path.Substring(gp.path.LastIndexOf("_") + 1)).ToList();
        picturesGrid.repositionNow = true;
        picturesGrid.Reposition();
    }
    #endregion PUBLIC_FUNCTIONS

    #region GENERIC_FUNCTIONS
    /// <summary>
    /// Rebuilds the grid for tagId. Other tags first clear every child except those tagged Oil;
    /// camera-roll cards are kept, and only an empty path list starts a storage scan.
    /// </summary>
    private IEnumerator LoadPics(string tagId)
    {
        if (tagId != "CustomPhotos")
        {
            foreach (Transform childC in picturesGrid.transform)
            {
                if (childC.tag != "Oil")
                {
                    Destroy(childC.gameObject);
                }
            }
        }

        // Destroy takes effect at the end of the frame, so this wait lets the cleared children go
        // before FindChild runs and new children are added.
        yield return new WaitForSeconds(0.0125f);

        //Load content of the bucket
        if (tagId == "Bucket")
        {
            List<Texture2D> contents = BucketEditorCtrl.instance.selectedBucket.bucketContents;
            if (contents.Count == 0 && MBBImagesScrollviewCtrl.instance != null)
            {
                MBBImagesScrollviewCtrl.instance.noContentLabel.enabled = true;
            }
            else
            {
                if (MBBImagesScrollviewCtrl.instance != null) { MBBImagesScrollviewCtrl.instance.noContentLabel.enabled = false; }
                foreach (Texture2D textureContent in contents)
                {
                    // An existing child named after the texture is reused, so a texture already
                    // shown is not added twice.
                    Transform t = picturesGrid.transform.FindChild(textureContent.name);
                    if (t == null)
                    {
                        GameObject bucketContent = Instantiate(contentPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                        bucketContent.name = textureContent.name;
                        bucketContent.transform.parent = picturesGrid.transform;
                        bucketContent.transform.localPosition = Vector3.zero;
                        bucketContent.transform.localScale = Vector3.one;
                        bucketContent.GetComponent<UITexture>().mainTexture = textureContent;
                    }
                }
                picturesGrid.repositionNow = true;
                picturesGrid.Reposition();
            }
        }
        else if (tagId != "CustomPhotos")
        {
            //Gallery content
            string picsResPath = "images/gallery/" + tagId.ToLower() + "/";
            // A tag Fruit, for example, reads every asset under images/gallery/fruit/.
            UnityEngine.Object[] pics = Resources.LoadAll(picsResPath);

            foreach (UnityEngine.Object pic in pics)
            {
                GameObject photoGO = null;
                // The card prefab is picked from the scene name; the cast to Texture2D gives null
                // for any non-texture asset in the folder.
                if (Application.loadedLevelName.ToUpper().Contains("SEQUENCE"))
                {
                    GalleryPicture photo = (Instantiate(picPrefab, Vector3.zero, Quaternion.identity) as GalleryPicture);
                    photo.picture_UITexture.mainTexture = pic as Texture2D;
                    photoGO = photo.gameObject;
                }
                else if (Application.loadedLevelName.ToUpper().Contains("FLASHCARD"))
                {
                    MBFScrollviewCard photo = (Instantiate(flashPicPrefab, Vector3.zero, Quaternion.identity) as MBFScrollviewCard);
                    photo.cardUITex.mainTexture = pic as Texture2D;
                    photoGO = photo.gameObject;
                }
                else
                {
                    BucketContent photo = (Instantiate(bucketPicPrefab, Vector3.zero, Quaternion.identity) as BucketContent);
                    photo.uiTex.mainTexture= pic as Texture2D;
                    photoGO = photo.gameObject;
                }
                photoGO.tag = tagId;
                photoGO.transform.parent = picturesGrid.transform;
                photoGO.transform.localPosition = Vector3.zero;
                photoGO.transform.localScale = Vector3.one;
            }
            picsAvailable = pics.Length;
            picturesGrid.repositionNow = true;
            picturesGrid.Reposition();
        }
        else
        {
            // Once paths are known, camera-roll cards are added only by paging, not here.
            if ( allCustomPicsPaths.Count <= 0 )
            {
                StartCoroutine(LoadAllCustomPicsFromStorage());
            }
        }
        
        // Toggling the grid across two frames re-runs its children's enable logic with the new
        // layout before the label hides.
        yield return new WaitForEndOfFrame();
        picturesGrid.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        picturesGrid.gameObject.SetActive(true);
        loadingLbl.gameObject.SetActive(false);
    }
    #endregion GENERIC_FUNCITONS

    #region CUSTOM_PICTURE_SECTION
    #region PC_VERSION

    /// <summary>
    /// Replaces the path list with the .jpg files in the camera-roll folder whose names carry one
    /// of the listed markers; the first six match ignoring case, PIC_MBH only as written. A missing
    /// folder leaves the list unchanged and loads nothing.
    /// </summary>
    private IEnumerator LoadAllCustomPicsFromStorage()
    {
        KeychainWrapper.Log("Load PICS from internal storage");
        if (Directory.Exists(Registry.cameraRollPath))
        {
            string[] filenames = Directory.GetFiles(Registry.cameraRollPath, "*.jpg");
            allCustomPicsPaths.Clear();
            allCustomPicsPaths.AddRange(filenames);

            allCustomPicsPaths.RemoveAll((filename =>
                !filename.ToUpper().Contains("PIC_MB_F") &&
                !filename.ToUpper().Contains("PIC_MBF") &&
                !filename.ToUpper().Contains("PIC_MB_B") &&
                !filename.ToUpper().Contains("PIC_MBB") &&
                !filename.ToUpper().Contains("PIC_MB_S") &&
                !filename.ToUpper().Contains("PIC_MBS") &&
                !filename.Contains("PIC_MBH")
                ));

            allCustomPicsPaths = allCustomPicsPaths.OrderByDescending(p => p.Substring(p.LastIndexOf("_") + 1)).ToList();
            StartCoroutine(UpdateLoadedCustomPics());
        }
        yield return 0;
    }
    #endregion PC_VERSION

    #region MBL_VERSION
    /// <summary>
    /// Drag callback; the updating flag keeps repeated restrict events of one drag from stacking
    /// refreshes.
    /// </summary>
    public void UpdateCustomPictures()
    {
        if (!updating)
        {
            updating = true;
            StartCoroutine(UpdateLoadedCustomPics());
        }
    }

    /// <summary>
    /// Loads up to MAX_POOLABLE_PICS cards next to the loaded window, forward past the tail or
    /// backward before the head, depending on which end is on screen. Every call in this class uses
    /// the default forced = true, so the outer check always passes.
    /// </summary>
    private IEnumerator UpdateLoadedCustomPics(bool forced = true)
    {
        KeychainWrapper.Log("UpdateLoadedCustomPics");
        //Screen borders
        float dist = (transform.position - Camera.main.transform.position).z;
        float leftBorderX = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, dist)).x;
        float rightBorderX = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, dist)).x;
        
        EnableCameraButton();

        if( ((allCustomPicsPaths.Count > 0) && (allCustomPicsPaths.Count > availablePictures.Count)) || forced )
        {
            int headIndex = -1;
            int tailIndex = -1;

            GalleryPicture head = availablePictures.FirstOrDefault();
            GalleryPicture tail = availablePictures.LastOrDefault();

            bool headIsVisible = (head != null && head.transform.position.x > leftBorderX && head.transform.position.x < rightBorderX);
            bool tailIsVisible = (tail != null && tail.transform.position.x > leftBorderX && tail.transform.position.x < rightBorderX);

            // With no cards loaded, nToLoad starts at the full path count and loading goes forward
            // from index 0.
            int nToLoad = allCustomPicsPaths.Count;
            bool shouldLoad = true;
            if (availablePictures.Count > 0)
            {
                // nToLoad becomes the number of paths before the head; loading backward needs the
                // head on screen and at least one such path.
                nToLoad = (headIndex = allCustomPicsPaths.FindIndex((path => path == head.path)));
                if (!(headIsVisible && nToLoad > 0))
                {
                    // Otherwise it is the number of paths after the tail, loaded only if the tail
                    // is on screen: 25 paths with the tail at index 9 give 15.
                    nToLoad = (allCustomPicsPaths.Count - 1) - (tailIndex = allCustomPicsPaths.FindIndex((path => path == tail.path)));
                    shouldLoad = tailIsVisible && nToLoad > 0;
                }
            }

            if (shouldLoad)
            {
                loadingLbl.gameObject.SetActive(true);
                yield return new WaitForEndOfFrame();
                if (nToLoad > 0)
                {
                    // Continuing that case: 15 clamps to 10, so start is 10 and the exclusive end
                    // 20.
                    nToLoad = Mathf.Clamp(nToLoad, 0, MAX_POOLABLE_PICS);
                    int startIndex = 0;
                    int endIndex = 0;
                    // tailIndex stays -1 only when the backward test passed or no cards exist;
                    // with none, tailIndex + 1 starts at 0.
                    if (tailIndex > -1 || availablePictures.Count == 0)
                    {
                        KeychainWrapper.Log("Load next " + nToLoad);
                        startIndex = tailIndex + 1;
                        endIndex = startIndex + nToLoad;
                    }
                    else
                    {
                        KeychainWrapper.Log("Load previous " + nToLoad);
                        // Backward the end is exclusive too: head at 3 and nToLoad 3 give start 2
                        // and end -1, loading 2, 1, 0.
                        startIndex = headIndex - 1;
                        endIndex = startIndex - nToLoad;
                    }

                    int pathIndex = startIndex;
                    while (pathIndex != endIndex)
                    {
                        // Eviction keeps the pool under the cap and drops the card at the end away
                        // from the loading direction, so the window slides.
                        if (availablePictures.Count + 1 >= MAX_POOLABLE_PICS)
                        {
                            if (endIndex > startIndex)
                            {
                                KeychainWrapper.Log("destroy one from head: " + availablePictures[0].path);
                                RemoveFromAvailable(availablePictures[0].path);
                            }
                            else
                            {
                                KeychainWrapper.Log("destroy one from tail:  " + availablePictures[availablePictures.Count - 1]);
                                RemoveFromAvailable(availablePictures[availablePictures.Count - 1].path);
                            }
                        }
                        
                        // Waits for each load so a failed path is removed before the next index is
                        // used: going forward, the later paths then move down one, so the next one
                        // is at the same index and the end is one less.
                        int pathsCount = allCustomPicsPaths.Count;
                        yield return StartCoroutine(LoadCustomPicture(allCustomPicsPaths[pathIndex], (endIndex > startIndex)));
                        // Going backward the lower indices do not shift, so the index steps down
                        // even after a failed load.
                        if (startIndex < endIndex && allCustomPicsPaths.Count < pathsCount)
                            endIndex--;
                        else
                            pathIndex += 1 * ((startIndex < endIndex) ? 1 : -1);
                        if (pathIndex == endIndex)
                        {
                            loadingLbl.gameObject.SetActive(false);
                        }
                    }
                }
                yield return new WaitForEndOfFrame();
                loadingLbl.gameObject.SetActive(false);
            }
            else
            {
                // Nothing to load, so only the grid is relaid out.
                picturesGrid.repositionNow = true;
                picturesGrid.Reposition();
            }
        }
        yield return 0;
    }

    /// <summary>
    /// Destroys and unlists the first loaded card with exactly this path; DestroyImmediate makes
    /// the next Reposition miss it at once. removeFromPaths also drops the path so paging skips it.
    /// </summary>
    private void RemoveFromAvailable(string picturePath, bool removeFromPaths = false)
    {
        for (int pp = 0; pp < availablePictures.Count; pp++)
        {
            if (availablePictures[pp] != null && availablePictures[pp].path == picturePath)
            {
                DestroyImmediate(availablePictures[pp].gameObject);
                availablePictures.Remove(availablePictures[pp]); 
                break;
            }
        }
        if (removeFromPaths)
        {
            allCustomPicsPaths.Remove(picturePath);
        }
    }

    /// <summary>
    /// The file is deleted only if it exists, and any exception is logged and swallowed; the card
    /// and path are removed and a refresh is started either way.
    /// </summary>
    private void DeletePictureFromStorage(string filePath)
    {
        KeychainWrapper.Log("DELETE ASSET AT: " + filePath);
        try
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                KeychainWrapper.Log("DELETE WITH SUCCESS: " + filePath);
            }
        }
        catch
        {
            KeychainWrapper.Log("EXCEPTION IN DELETION AT: " + filePath);
        }
        
        RemoveFromAvailable(filePath, true);
        StartCoroutine(UpdateLoadedCustomPics());
        if (onPictureDeleted != null) { onPictureDeleted(); }
    }

    #endregion MBL_VERSION

    #endregion CUSTOM_PICTURE_SECTION

    #region CAMERA_PERMISSION

    public void EnableCameraButton()
    {
        StartCoroutine(CheckCameraPermission());
    }

    /// <summary>
    /// Polls iOSNative.CheckCameraAuthorization every 0.01 s while it returns a negative value; a
    /// positive result enables the camera button, zero disables it, and ResetCameraCheck runs once
    /// the answer is used.
    /// </summary>
    private IEnumerator CheckCameraPermission()
    {
        int permission = -1;
        KeychainWrapper.Log("Permission: " + permission);
        while ((permission = iOSNative.CheckCameraAuthorization()) < 0)
        {
            yield return new WaitForSeconds(0.01f);
        }
        KeychainWrapper.Log("Permission: " + permission);

        if (cameraButton != null)
        {
            cameraButton.isEnabled = permission > 0;
        }

        iOSNative.ResetCameraCheck();
    }
    #endregion CAMERA_PERMISSION
}
