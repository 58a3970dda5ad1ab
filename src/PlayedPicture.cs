/*
 * A card in the sequence player, holding a picture or a number label. It animates entry (growing
 * in, or flying in from the left and then bouncing repeatedly), can drop back into a bottom grid,
 * grows its arrow, and sparkles in slot order. ShowArrow and ExultAnimation parse the first
 * character of a name as the slot index, so those names must start with a digit. Bounces are
 * started by string name so they can be stopped. StopBounce sets isReady, which ends the repeating
 * bounce.
 */
using System.Collections;
using UnityEngine;

public class PlayedPicture : MonoBehaviour
{
	public enum CardType
	{
		Picture = 0,
		Number = 1
	}

	public CardType cardType;

	public GameObject picture;

	public GameObject empty;

	public UISprite arrowBody;

	public UISprite arrowHead;

	public UISprite longArrow;

	public ParticleSystem sparkleSys;

	private SequencePlayerMgr sequencePlayerMgr;

	private UITexture pictureUITex;

	private bool isReady;

	private AudioSource aS;

	public int slotIndex = -1;

	private int arrowBodyMaxWidth = 2;

	/// <summary>
	/// Returns the child texture for Picture cards and the child label text for Number cards, as
	/// object.
	/// </summary>
	public object cardContent
	{
		get
		{
			object result;
			if (cardType == CardType.Picture)
			{
				result = GetComponentInChildren<UITexture>().mainTexture;
			}
			else
			{
				result = GetComponentInChildren<UILabel>().text;
			}
			return result;
		}
	}

	public Texture2D picTexture
	{
		get
		{
			return (Texture2D)pictureUITex.mainTexture;
		}
	}

	private void Awake()
	{
		sequencePlayerMgr = GameObject.FindGameObjectWithTag("SequenceEditor").GetComponent<SequencePlayerMgr>();
		aS = GetComponent<AudioSource>();
		pictureUITex = GetComponentInChildren<UITexture>();
		// The arrow body stays invisible until ShowArrow sets its alpha to 1.
		arrowBody.alpha = 0f;
	}

	public void ShowUp(float delay)
	{
		StartCoroutine("Grow", delay);
	}

	private IEnumerator Grow(float delay)
	{
		float time = 1f;
		yield return new WaitForSeconds(delay);
		if (aS != null && aS.clip != null)
		{
			aS.Play();
		}
		iTween.ScaleTo(base.gameObject, Vector3.one, time);
		yield return new WaitForSeconds(time);
		// Needs a UIGrid ancestor, which re-lays out the cards after the card reaches full scale.
		GetComponentInParent<UIGrid>().Reposition();
	}

	public void ShuffleIn(float delay)
	{
		StartCoroutine("FlyIn", delay);
	}

	private IEnumerator FlyIn(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The world position is saved before the card jumps to local x at -1.5 times the screen
		// width, e.g. -1536 on a 1024 px screen. MoveTo with a Vector3 then returns it to the
		// saved spot.
		Vector3 origPos = base.transform.position;
		base.transform.localPosition = new Vector3((float)(-Screen.width) * 1.5f, 0f, 0f);
		base.transform.localScale = Vector3.one;
		float time = 1f;
		Vector3 newPos = origPos;
		iTween.MoveTo(base.gameObject, newPos, time);
		if (aS != null && aS.clip != null)
		{
			aS.Play();
		}
		yield return new WaitForSeconds(time);
		// Punches every 4 s until StopBounce sets isReady.
		KeepBounce(4f);
		yield return new WaitForSeconds(time);
	}

	public void BackToBottom(Transform bottomGridT)
	{
		// Objects whose name contains "slot" are left in place.
		if (!base.name.ToLower().Contains("slot"))
		{
			StartCoroutine("MoveToBottom", bottomGridT);
		}
	}

	private IEnumerator MoveToBottom(Transform bottomGridT)
	{
		Vector3 origPos = base.transform.position;
		// Reparents first, then moves the card to the grid's y while keeping its own x, with z at
		// 0.
		base.transform.parent = bottomGridT;
		float time = 1f;
		iTween.ShakeRotation(base.gameObject, Vector3.forward * 15f, time - 0.25f);
		iTween.MoveTo(base.gameObject, iTween.Hash("time", time, "position", new Vector3(origPos.x, bottomGridT.position.y, 0f), "easetype", iTween.EaseType.easeInBack));
		yield return new WaitForSeconds(time);
		GetComponentInParent<UIGrid>().Reposition();
	}

	public void Bounce()
	{
		StopCoroutine("BounceAnimation");
		StartCoroutine("BounceAnimation", 0f);
	}

	public void KeepBounce(float loopDelay)
	{
		StopCoroutine("BounceAnimation");
		StartCoroutine("BounceAnimation", loopDelay);
	}

	private IEnumerator BounceAnimation(float loopDelay)
	{
		float time = 1f;
		float forceK = 0.3f;
		iTween.PunchScale(base.gameObject, Vector3.one * forceK, time);
		yield return new WaitForSeconds(loopDelay);
		// A loopDelay of 0 gives one punch. A positive delay repeats until isReady is set, and
		// nothing in this class clears isReady.
		if (loopDelay > 0f && !isReady)
		{
			StopCoroutine("BounceAnimation");
			StartCoroutine("BounceAnimation", loopDelay);
		}
	}

	public void StopBounce()
	{
		StopCoroutine("BounceAnimation");
		base.transform.localScale = Vector3.one;
		isReady = true;
	}

	public void SetArrows(float maxWidth)
	{
		arrowBodyMaxWidth = (int)maxWidth;
	}

	public void ShowArrowAnim(float delay)
	{
		StartCoroutine("ShowArrow", delay);
	}

	private IEnumerator ShowArrow(float delay)
	{
		yield return new WaitForSeconds(delay);
		string index = base.name.Substring(0, 1);
		slotIndex = int.Parse(index);
		// With four cards, every slot draws an arrow; otherwise the slot at hintN - 1 is skipped.
		// The last slot never draws one. For example, with 5 cards and hintN 2, slots 1 and 4 get
		// no arrow.
		if (sequencePlayerMgr.sequenceCards.Length == 4 || (sequencePlayerMgr.sequenceCards.Length != 4 && slotIndex != sequencePlayerMgr.hintN - 1))
		{
			if (slotIndex != sequencePlayerMgr.sequenceCards.Length - 1)
			{
				arrowBody.alpha = 1f;
				float speed = arrowBodyMaxWidth * 2;
				// Loops until the body reaches full width and the head is filled; at 5 per second
				// the head fills in 0.2 s.
				while ((float)arrowBody.width < (float)arrowBodyMaxWidth || arrowHead.fillAmount < 1f)
				{
					if ((float)arrowBody.width < (float)arrowBodyMaxWidth)
					{
						arrowBody.width += (int)(Time.deltaTime * speed);
					}
					if (arrowHead.fillAmount < 1f)
					{
						arrowHead.fillAmount += Time.deltaTime * 5f;
					}
					yield return new WaitForEndOfFrame();
				}
			}
		}
	}

	public void Exult()
	{
		if (!base.name.ToLower().Contains("slot"))
		{
			StartCoroutine("ExultAnimation", 0.25f);
		}
	}

	private IEnumerator ExultAnimation(float delay)
	{
		// Turns off the collider so the card can no longer be clicked after it has celebrated.
		GetComponent<BoxCollider>().enabled = false;
		string index = string.Empty;
		if (base.transform.parent.name.ToLower().Contains("slot"))
		{
			index = base.transform.parent.name.Substring(0, 1);
		}
		else
		{
			index = base.name.Substring(0, 1);
		}
		slotIndex = int.Parse(index);
		// The delay is staggered by slot, at 0.25 s per index, so slot 3 waits 0.75 s.
		yield return new WaitForSeconds(delay * (float)slotIndex);
		sparkleSys.Play();
		sparkleSys.GetComponent<AudioSource>().Play();
		Bounce();
	}

	public void ResetArrowSize()
	{
		arrowBody.width = 2;
		longArrow.fillAmount = 0f;
	}
}
