/*
 * Runs one picture card in the bucket game: entry animation, the check when the player answers,
 * and the card's exit. ShowUp starts GoIn, which flies the card in from off screen.
 * ImITheRightCard asks the shared BucketPlayerCtrl whether the card is valid. A valid card is
 * added to the current bucket and shrinks into it. An invalid one plays ErrorAnim and slides back.
 * The private moving flag keeps these animations from starting while another runs. After a card
 * lands, a scene-wide tag count decides whether the victory animation starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// The object tagged SequenceEditor must carry a BucketPlayerCtrl, or Awake fails when it looks it
/// up.
/// </summary>
public class BucketCard : MonoBehaviour
{
    #region Public Vars
    public UITexture pictureUITex;
    public ParticleSystem sparkleSys;
	#endregion
	
	#region Private Vars
    private BucketPlayerCtrl bucketPlayerMgr;
    private bool moving;
	private AudioSource aS;
	private TweenScale ts;
	private TweenColor tc;
	#endregion
	
	#region Override Functions 
    private void Awake()
    {
        bucketPlayerMgr = GameObject.FindGameObjectWithTag("SequenceEditor").GetComponent<BucketPlayerCtrl>();
		aS = gameObject.GetComponent<AudioSource>();
		ts = GetComponent<TweenScale>();
		tc = GetComponent<TweenColor>();        
		
    }
    private void Update()
    {
    }
	#endregion
    #region Get/Set
    public Texture2D picTexture
    {
        get 
        { return (Texture2D)pictureUITex.mainTexture; }
        set 
        { pictureUITex.mainTexture = value; }
    }
	private TweenColor bTc
    {
        get 
        { return null; }
    }
    #endregion
	#region Callbacks
    /// <summary>
    /// Passes the card's current position as the origin, so on a wrong answer MoveBack only plays
    /// the error animation and skips the return move.
    /// </summary>
    public void ImITheRightCardBtn()
    {
        ImITheRightCard(transform.position);
    }

    /// <summary>
    /// origPos is where the card returns to after a wrong answer.
    /// </summary>
    public void ImITheRightCard(Vector3 origPos)
    {
        if (bucketPlayerMgr.GetCardValidity(this))
            AddToCurrentBucket();
        else 
            MoveToOriginalPos(origPos);
    }
    #endregion
	#region Animation Funcs
    /// <summary>
    /// The card is registered with the manager before the flight starts, so it is already counted
    /// even if moving blocks the animation.
    /// </summary>
    public void AddToCurrentBucket()
    {
        bucketPlayerMgr.AddCardToBucket(this);
        if (!moving)
            StartCoroutine("MoveIntoTheBucket", bucketPlayerMgr.currBucket.transform.position);
    }
    public void ShowUp(float delay)
    {
        StartCoroutine("GoIn", delay);
    }
    /// <summary>
    /// Example: if origPos.x is 1.2 the card starts at (3, 0); if it is -0.4 it starts at (-3, 0).
    /// It waits out the delay at 2.5 times its size, then scales down to 1 over 0.575 s while
    /// moving home over 0.5 s.
    /// </summary>
    private IEnumerator GoIn(float delay)
    {
        Vector3 origPos = transform.position;
        float xOffScreen = origPos.x < 0 ? -3 : +3;
        transform.position = new Vector2(xOffScreen, 0f);
        transform.localScale = Vector3.one * 2.5f;
        yield return new WaitForSeconds(delay);
        BucketSoundMgr.instance.PlayCard();
        float time = 0.5f;
        ts.ResetToBeginning();
        ts.from = transform.localScale;
        ts.to = Vector3.one;
        ts.duration = time * 1.15f;
        ts.PlayForward();
        iTween.MoveTo(gameObject, iTween.Hash("position", origPos, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
    }

	public void MoveIntoTheBucket(Vector3 bucketPos)
	{
        if (!moving)
		    StartCoroutine("IntoTheBucket", bucketPos);
	}
    /// <summary>
    /// Timeline: the move takes 0.5 s and the shrink from 1 to 0 takes 0.575 s. The fade to alpha 0
    /// starts at 0.25 s and ends at 0.5 s. moving stays set until 0.75 s.
    /// </summary>
    private IEnumerator IntoTheBucket(Vector3 bucketPos)
    {
        moving = true;
        float time = 0.5f;
        iTween.MoveTo(gameObject, iTween.Hash("time", time, "position", bucketPos, "easetype", iTween.EaseType.easeOutCubic));
        ts.style = UITweener.Style.Once;
        ts.from = Vector3.one;
        ts.to = Vector3.zero;
        ts.duration = time * 1.15f;
        ts.animationCurve = AnimationCurve.Linear(0f, 0f, time, 1f);
        ts.ResetToBeginning();
        ts.PlayForward();
        float delay = time / 2f;
        iTween.FadeTo(gameObject, iTween.Hash("time", time / 2f, "delay", delay, "alpha", 0f));
        yield return new WaitForSeconds(time * 1.5f);
        moving = false;
        // The tag is cleared before the count below, so this card is not counted among objects
        // tagged Character.
        tag = "Untagged";
        if (GameObject.FindGameObjectsWithTag("Character").Length < 1 && !BucketPlayerCtrl.instance.victory)
            bucketPlayerMgr.StartCoroutine("StartVictoryAnimation");
    }

	public void MoveToOriginalPos(Vector3 origPos)
	{
		if (!moving)
			StartCoroutine("MoveBack", origPos);
	}
	
	/// <summary>
	/// When the card was moved away, it waits 0.5 s, tweens back over 0.5 s, then waits 1 s more.
	/// When it was not moved, only the 1 s wait runs.
	/// </summary>
	private IEnumerator MoveBack(Vector3 origPos)
    {
        moving = true;
        
        // Stopping first restarts the error effect from the beginning if a previous one is still
        // running.
        StopCoroutine("ErrorAnim");
        StartCoroutine("ErrorAnim");
        
        float time = 0.5f;
        if (origPos != transform.position)
        {
            yield return new WaitForSeconds(0.5f);
            iTween.MoveTo(gameObject, iTween.Hash("time", time, "position", origPos, "easetype", iTween.EaseType.easeInOutExpo));
        }
        yield return new WaitForSeconds(time * 2f);
        moving = false;        
        
    }
    private IEnumerator ErrorAnim()
    {
        BucketRegistry.wrongAttemps += 1;
      
        BucketSoundMgr.instance.PlayError();
        
        float forceK = 1.2f;
        iTween.PunchScale(gameObject, Vector3.one * forceK, 0.5f);
        // Setting value to from before resetting makes the color flash start from its first color
        // every time.
        tc.value = tc.from;
        tc.ResetToBeginning();
        tc.PlayForward();
        yield return null;
    }

    private IEnumerator ExultAnimation(float delay)
    {
        moving = true;
        yield return new WaitForSeconds(delay);
        // Reparenting the sparkles to the card's parent takes them out of the card's hierarchy, so
        // Destroy at the end does not remove them.
        sparkleSys.transform.parent = transform.parent;
        aS.Play();
        sparkleSys.Play();
        ts.style = UITweener.Style.Once;
        ts.from = Vector3.zero;
        ts.to = Vector3.one;
        ts.duration = 0.5f;
        ts.animationCurve = AnimationCurve.Linear(0.0f, 0f, ts.duration, 1f);
        ts.ResetToBeginning();
        ts.PlayForward();
        float time = 2f;
        // The card grows from 0 to full size over 0.5 s and rises to y = 2 with up to 0.1 of
        // random sideways drift. It is destroyed 2.5 s after the delay ends.
        Vector3 screenOutPos = new Vector2(transform.position.x + UnityEngine.Random.Range(-0.1f, 0.1f), 2f);
        iTween.MoveTo(gameObject, iTween.Hash("time", time, "position", screenOutPos, "easetype", iTween.EaseType.easeOutExpo));
        yield return new WaitForSeconds(time + 0.5f);
        Destroy(gameObject);
        moving = false;
    }
	#endregion
}
