/*
 * Controls the images toolbar: a toggle bar selects which ImagesView grid is visible, and a
 * TweenPosition slides the toolbar open or closed with a sound while ScrollviewTriangle shows or
 * hides alongside it. Whether the bar is open is read from where the tween stands against its
 * from/to ends, not from a stored flag. A static instance set in Awake and cleared in OnDestroy
 * lets toggles and other objects reach this controller. Camera module callbacks restore UI input
 * and feed new photos into the custom photos view.
 */
using UnityEngine;

public class MBFImagesScrollviewCtrl : MonoBehaviour
{
    public static MBFImagesScrollviewCtrl instance = null;
    public DorriBexCameraModule camModulePrefab;

    public ImagesView[] imagesViews;
    public MB_FToolToggle[] imagesBarToggles;

    public TweenAlpha togglesOverlayTA;
    private TweenPosition tp;
    private AudioSource aS;

    private DorriBexCameraModule camModuleInstance;

    public UILabel loadingLabel;
    public UILabel noContentLabel;

    /// <summary>
    /// If several toggles are on, the last one in array order wins, and an empty string is returned
    /// when none is on.
    /// </summary>
    public string currToggleTag
    {
        get
        {
            string tag = string.Empty;
            foreach (MB_FToolToggle tgl in imagesBarToggles)
            {
                if (tgl.toggleComp.value)
                {
                    tag = tgl.tag;
                }
            }
            return tag;
        }
    }

    void Awake()
    {
        instance = this;
        if (tp == null)
        {
            tp = GetComponent<TweenPosition>();
        }

        // Overwrites any inspector-assigned array with the child views found at runtime.
        imagesViews = GetComponentsInChildren<ImagesView>();
        aS = GetComponent<AudioSource>();
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void ShowGrid(string gridTag)
    {
        foreach (ImagesView imagesView in imagesViews)
        {
            if (imagesView.tag.ToLower() == gridTag.ToLower())
            {
                imagesView.picturesGrid.gameObject.SetActive(true);
                // The numbers grid is shown without loading pictures.
                if (gridTag.ToLower() != "numbers")
                {
                    imagesView.LoadPictures();
                }
                imagesView.transform.parent.localScale = Vector3.one;
            }
            else
            {
                // Other views are collapsed by zero scale on their parent and have their grid
                // deactivated.
                imagesView.transform.parent.localScale = Vector3.zero;
                imagesView.picturesGrid.gameObject.SetActive(false);
            }
        }

        // The bar counts as closed whenever the tween is not at its 'to' value, so selecting a
        // grid also opens a closed bar; an open bar is left alone and no sound plays.
        if (tp.value != tp.to)
        {
            PlaySound();
            ShowToolbar();
            ScrollviewTriangle.instance.Show();
        }
    }

    public void ChangeToggle(string gridTag)
    {
        foreach (MB_FToolToggle tgl in imagesBarToggles)
        {
            if (tgl.tag.ToLower() == gridTag.ToLower())
            {
                tgl.SwitchToggle(true);
            }
        }
    }

    public void ToggleToolbar()
    {
        PlaySound();
        if (tp.value != tp.to)
        {
            ShowToolbar();
            ScrollviewTriangle.instance.Show();
        }
        else
        {
            HideToolbar();
            ScrollviewTriangle.instance.Hide();
        }
    }
    public void ShowToolbar()
    {
        tp.PlayForward();
    }
    public void HideToolbar()
    {
        tp.PlayReverse();
    }
    public void PlaySound()
    {
        aS.Play();
    }

    public void EnableToggles()
    {
        foreach (MB_FToolToggle tgl in imagesBarToggles)
        {
            tgl.GetComponent<BoxCollider>().enabled = true;
        }
        togglesOverlayTA.gameObject.SetActive(true);
        // Starts the first toggle's state coroutine, which shows its grid if that toggle is on.
        imagesBarToggles[0].ToggleState();
    }
    public void ToggleTogglesOverlay()
    {
        // The overlay fades in only while the toolbar tween rests at its 'from' position.
        if (tp.value != tp.from)
        {
            togglesOverlayTA.PlayReverse();
        }
        else
        {
            togglesOverlayTA.PlayForward();
        }
    }

    /// <summary>
    /// Each id is a texture instance ID checked against every texture in every view; a match in the
    /// bucket view removes that content, and a match elsewhere re-enables its button.
    /// </summary>
    public void ReleaseContents(int[] contentsIds)
    {
        foreach (int id in contentsIds)
        {
            foreach (ImagesView imageView in imagesViews)
            {
                // Grids hidden by ShowGrid are inactive and their children would be skipped, so
                // the grid is activated for the search and then restored.
                bool pgActive = imageView.picturesGrid.gameObject.activeSelf;
                imageView.picturesGrid.gameObject.SetActive(true);
                UITexture[] textures = imageView.GetComponentsInChildren<UITexture>();
                foreach (UITexture tex in textures)
                {
                    if (tex.mainTexture.GetInstanceID() == id)
                    {
                        BucketContent content = tex.GetComponentInChildren<BucketContent>();
                        if (imageView.tag.ToLower() == "bucket")
                        {
                            //Bucket content
                            content.RemoveContent();
                        }
                        else
                        {
                            content.EnableButton();
                        }
                    }
                }
                imageView.picturesGrid.gameObject.SetActive(pgActive);
            }
        }
    }

    public void ShowCameraUI()
    {
        // Only one camera module is created at a time, and UI camera input stays off until either
        // the picture or the cancel callback turns it back on.
        if (DorriBexCameraModule.instance == null)
        {
            camModuleInstance = Instantiate(camModulePrefab, Vector3.zero, Quaternion.identity) as DorriBexCameraModule;
            camModuleInstance.OnPicTaken += HandlePicTaken;
            camModuleInstance.OnCancel += HandleCameraCancel;
            Camera.main.GetComponent<UICamera>().enabled = false;
        }
    }

    void HandlePicTaken(Texture2D picture, string path)
    {
        Camera.main.GetComponent<UICamera>().enabled = true;
        foreach (ImagesView imgView in imagesViews)
        {
            // Unlike ShowGrid, this tag comparison is case-sensitive.
            if (imgView.tag == "CustomPhotos")
            {
                imgView.AddCustomPicture(picture, path);
            }
        }
    }
    void HandleCameraCancel()
    {
        Camera.main.GetComponent<UICamera>().enabled = true;
    }
}
