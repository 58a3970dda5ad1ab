/*
 * Drives one image tile in the bucket editor's picture grid. It moves the tile into the selected
 * bucket, removes it, or dims it once used. In any scene whose name lacks BUCKET, ignoring case,
 * it strips its tween, its drag component and itself, leaving a static image. The changes go
 * through BucketEditorCtrl.instance.selectedBucket.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BucketContent : MonoBehaviour 
{
	public UITexture uiTex;
    public UIDragDropItem dedI;
    private TweenScale ts;

	private void Awake()
	{
        ts = GetComponent<TweenScale>();
		if (!Application.loadedLevelName.ToUpper().Contains("BUCKET"))
		{
            if (ts != null)
                Destroy(ts);
            if (dedI != null)
                Destroy(dedI);
			Destroy(this);
		}
	}
    /// <summary>
    /// Only acts when the selected bucket is not still a slot. The click and drag versions differ
    /// only in the last argument passed to AddContent.
    /// </summary>
    public void AddContent()
    {
        if (!BucketEditorCtrl.instance.selectedBucket.IsStillASlot())
        {
            BucketEditorCtrl.instance.selectedBucket.AddContent(this.gameObject, transform.parent.tag, false);
            DisableButton();
        }
    }
    
    public void AddContentFromDrag()
    {
        if (!BucketEditorCtrl.instance.selectedBucket.IsStillASlot())
        {
            BucketEditorCtrl.instance.selectedBucket.AddContent(this.gameObject, transform.parent.tag, true);
            DisableButton();
        }
    }
    
    public void ReleaseContent()
	{
		// The texture's instance ID is the key the selected bucket uses to find this content.
		int iD = uiTex.mainTexture.GetInstanceID();
		BucketEditorCtrl.instance.selectedBucket.RemoveContent(iD);
		
	}
	
	public void RemoveContent()
	{
        // The grid is read before reparenting, because transform.parent changes on the next line.
        UIGrid grid = transform.parent.GetComponent<UIGrid>();
        transform.parent = BucketEditorCtrl.instance.transform;
        transform.localScale = Vector3.zero;
        transform.position = new Vector3(transform.position.x, 1.5f, 0f);
        // The tile is hidden at scale zero and the old grid repositions at once, closing the gap
        // before the object is destroyed.
        grid.repositionNow = true;
        grid.Reposition();
        StartCoroutine("Destroy");
    }
    private IEnumerator Destroy()
    {
        yield return new WaitForSeconds(0.05f);
        // The short wait lets the bucket's content list update before it is checked. An empty list
        // turns the "no content" label back on.
        if (BucketEditorCtrl.instance.selectedBucket.bucketContents.Count == 0)
            MBBImagesScrollviewCtrl.instance.noContentLabel.enabled = true;
        Destroy(gameObject);
    }

    public void ForgetMe()
    {
        ReleaseContent();
    }
    /// <summary>
    /// Only tiles with cloneOnDrag are dimmed to half alpha and disabled, so a used source picture
    /// cannot be added twice.
    /// </summary>
    public void DisableButton()
    {
        if (GetComponent<UIDragDropItem>().cloneOnDrag)
        {
            GetComponent<UIButton>().enabled = false;
            GetComponent<UIDragDropItem>().enabled = false;
            uiTex.alpha = 0.5f;
        }
    }
    
    public void EnableButton()
    {
        GetComponent<UIButton>().enabled = true;
        GetComponent<UIDragDropItem>().enabled = true;
        uiTex.alpha = 1f;
    }

		public void VanishTo(Vector3 bucketPos)
		{
            StartCoroutine(VanishAnim(bucketPos));
		}
		
		/// <summary>
		/// The object is destroyed 0.01 s after the 0.5 s move ends, so the move finishes first.
		/// </summary>
		private IEnumerator VanishAnim(Vector3 bucketPos)
        {
            float time = 0.5f;
            ts.PlayForward();
            iTween.MoveTo(gameObject, bucketPos, time);
            yield return new WaitForSeconds(time + 0.01f);
            Destroy(gameObject);
        }
}
