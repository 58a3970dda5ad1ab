/*
 * A single bucket in the bucket player scene. It records the cards dropped into it and shows Empty
 * or Filled with a sprite that changes one second after the state changes. Adding a card plays
 * dunk sounds and particles, and the first card switches the bucket to Filled. Removing the last
 * texture by instance ID switches it back to Empty and tells the image scroll view to release that
 * ID. The lists are created in Awake, so they are empty at scene start regardless of inspector
 * values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BucketPlayer : MonoBehaviour 
{

#region Declarations

public enum BucketState { Empty = 0, Filled = 1 }
public BucketState _bucketState;
public Color color = Color.grey;
private string _bucketName;
public GameObject contentPrefab, theBucket;
public UIToggle bucketToggle;
public UISprite bucketChecked, bucketUnchecked;
public TweenColor bucketTC;
public List<Texture2D> bucketContents;
public List<BucketCard> bucketAddedCards;
public UILabel bucketNameLabel;
public ParticleSystem dunkParticles;

#endregion

    public string bucketName
    {
        // Returns an empty string rather than null, so name comparisons and labels never see null.
        get { return !string.IsNullOrEmpty(_bucketName) ? _bucketName : string.Empty; }
        set
        {
            _bucketName = value;
            if (bucketNameLabel != null)
                bucketNameLabel.text = _bucketName;
        }
    }
    public BucketState bucketState
    {
        get { return _bucketState; }
        set { ChangeState(value); }
    }
    #region Unity Add
    private void Awake()
    {
        bucketContents = new List<Texture2D>();
        bucketAddedCards = new List<BucketCard>();
        bucketToggle.optionCanBeNone = false;
    }
    #endregion

    public void SetAsCurrent()
    {
    }
    public void SelectToggle()
    {
        if (bucketToggle.value)
        {
            SetAsCurrent();
        }
    }
    #region editing funcs ?
	/// <summary>
	/// Each call starts a new sprite coroutine without stopping earlier ones. After a quick Empty
	/// then Filled, both run and the later one sets the final sprite a second later.
	/// </summary>
	public void ChangeState(BucketState state)
    {
        _bucketState = state;
        if (state != BucketState.Empty && state != BucketState.Filled)
            theBucket.SetActive(false);
        switch (_bucketState)
        {
            case BucketState.Empty:
                theBucket.SetActive(true);
                StartCoroutine("GetEmpty");
                break;
            case BucketState.Filled:
                theBucket.SetActive(true);
                StartCoroutine("GetFilled");
                break;
            default: break;
        }
    }
    public void SetName(string bucketName)
    {
        this.bucketName = bucketName;
    }
    public void SetColor(Color color)
    {
        bucketChecked.color = color;
        bucketUnchecked.color = color;
    }
    public bool HasBeenSet()
    {
        return (_bucketState == BucketState.Empty || _bucketState == BucketState.Filled);
    }
    public bool HasBeenFilled()
    {
        return (_bucketState == BucketState.Filled);
    }
    /// <summary>
    /// The card is recorded and the dunk effect starts on every call. The state only changes on the
    /// first card.
    /// </summary>
    public void AddContent(BucketCard card)
    {
        bucketAddedCards.Add(card);
        StartCoroutine("DunkParticles");
        if (!HasBeenFilled())
            ChangeState(BucketState.Filled);
    }
    public void RemoveContent(int cId)
    {
        // Only the first texture with a matching instance ID is removed, then the search stops.
        for (int i = 0; i < bucketContents.Count; i++)
            if (bucketContents[i].GetInstanceID() == cId)
            {
                bucketContents.RemoveAt(i);
                if (bucketContents.Count == 0)
                    ChangeState(BucketState.Empty);
                MBBImagesScrollviewCtrl.instance.ReleaseContents(new int[] { cId });
                break;
            }
    }
    /// <summary>
    /// Dunk sound at 0.25 s, then the OK sound and particles at 0.75 s.
    /// </summary>
    public IEnumerator DunkParticles()
    {        
        yield return new WaitForSeconds(0.25f);
        BucketSoundMgr.instance.PlayDunk();
        yield return new WaitForSeconds(0.5f);
        BucketSoundMgr.instance.PlayOK();
        dunkParticles.Play();
    }

    public IEnumerator GetFilled()
    {
        yield return new WaitForSeconds(1f);
        bucketChecked.spriteName = "icon_bucketOn_full";
        bucketUnchecked.spriteName = "icon_bucketOn_full";
    }

    public IEnumerator GetEmpty()
    {
        yield return new WaitForSeconds(1f);
        bucketChecked.spriteName = "icon_bucket_persp";
        bucketUnchecked.spriteName = "icon_bucket_persp";
    }

    /// <summary>
    /// The bucket jumps to y = -2.5 at full scale, then rises back to its original position over
    /// 0.5 s.
    /// </summary>
    public IEnumerator ShowUp()
    {
        yield return new WaitForSeconds(0f);
        Vector3 origPos = transform.position;
        transform.position = new Vector2(origPos.x, -2.5f);
        transform.localScale = Vector3.one;
        iTween.MoveTo(gameObject, iTween.Hash("position", origPos, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
    }
    #endregion
}
