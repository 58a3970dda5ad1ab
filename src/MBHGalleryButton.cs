/*
 * Keeps a gallery button beside the snapshot button, shown only while the photo slider is active,
 * and passes presses to the PromptGalleryPicture singleton.
 */
using UnityEngine;

public class MBHGalleryButton : MonoBehaviour {

    public Transform snapshotBtn;
    public Transform photoSlider;
    public float offset = 197;
    private float nguiFactor;

    private void Awake()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        nguiFactor = GetComponentInParent<UIRoot>().transform.localScale.x;

    }

    void Update()
    {
        // offset is in UI units scaled by the UIRoot's x scale; with a root scale of 0.01, the
        // default 197 puts the button 1.97 world units to the right.
        transform.position = snapshotBtn.position + Vector3.right * offset * nguiFactor;
        transform.localScale = photoSlider.gameObject.activeSelf ? Vector3.one : Vector3.zero;
    }

    public void PromptPictureFromGallery()
    {
        if(PromptGalleryPicture.instance != null)
        PromptGalleryPicture.instance.PromptForPicture();
    }
}
