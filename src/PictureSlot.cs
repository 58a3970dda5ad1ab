/*
 * One slot in the sequence editor with four child objects: blank, add, insert and picture.
 * ChangeState shows only the one that matches SlotState. AddElement and RemoveElement report to
 * ancestors via SendMessageUpwards. A slot shows either a texture or a typed number from
 * pictureUII, and CheckLabel turns it into a number slot. Arrow routines widen arrowBody up to
 * arrowBodyMaxWidth, except at slot index 3, which fills longArrow instead. IsArrowVisible reads
 * the same two measures.
 */
using System.Collections;
using UnityEngine;

public class PictureSlot : MonoBehaviour
{
	public enum SlotState
	{
		Blank = 0,
		Add = 1,
		Insert = 2,
		Picture = 3
	}

	public GameObject blank;

	public GameObject add;

	public GameObject insert;

	public GameObject picture;

	public UISprite arrowBody;

	public UISprite arrowHead;

	public UISprite longArrow;

	public UITexture pictureUITex;

	public UIInput pictureUII;

	public UILabel insertUIL;

	public GalleryPicture galleryPicture;

	private SequenceEditor sequenceEditor;

	private SlotState _slotState;

	/// <summary>
	/// Stays -1 until UpdateIndex. Index 3 selects the long arrow in ShowArrow and IsArrowVisible.
	/// </summary>
	public int slotIndex = -1;

	private string _number = "0";

	private int arrowBodyMaxWidth = 2;

	public SlotState slotState
	{
		get
		{
			return _slotState;
		}
		set
		{
			ChangeState(value);
		}
	}

	/// <summary>
	/// Read live from the input's text, so it is empty until something is typed.
	/// </summary>
	public string number
	{
		get
		{
			return pictureUII.value;
		}
	}

	public Texture2D picTexture
	{
		get
		{
			if (pictureUITex.mainTexture != null)
			{
				return (Texture2D)pictureUITex.mainTexture;
			}
			return null;
		}
	}

	private void Start()
	{
		// Needs an object tagged SequenceEditor carrying a SequenceEditor component.
		sequenceEditor = GameObject.FindGameObjectWithTag("SequenceEditor").GetComponent<SequenceEditor>();
		arrowBodyMaxWidth = 200;
		longArrow.height = 415;
		// Starts arrows collapsed at width 2 and fill 0, which IsArrowVisible treats as hidden.
		ResetArrowSize();
	}

	private void ChangeState(SlotState state)
	{
		_slotState = state;
		if (state != SlotState.Blank)
		{
			blank.SetActive(false);
		}
		if (state != SlotState.Add)
		{
			add.SetActive(false);
		}
		// Insert is hidden on every state but Insert, so Add shows the add object while the insert
		// object is turned off.
		if (state != SlotState.Insert)
		{
			insert.SetActive(false);
		}
		if (state != SlotState.Picture)
		{
			picture.SetActive(false);
		}
		// Only the matching object is reactivated. Insert also broadcasts SetToggle true to its
		// children.
		switch (state)
		{
		case SlotState.Blank:
			blank.SetActive(true);
			break;
		case SlotState.Add:
			add.SetActive(true);
			break;
		case SlotState.Insert:
			insert.SetActive(true);
			insert.BroadcastMessage("SetToggle", true, SendMessageOptions.DontRequireReceiver);
			break;
		case SlotState.Picture:
			picture.SetActive(true);
			break;
		}
	}

	public void AddElement()
	{
		slotState = PictureSlot.SlotState.Insert;
		SendMessageUpwards("IncreaseElements");
	}

	public void RemoveElement()
	{
		ResetArrowSize();
		GetComponent<AudioSource>().Play();
		SendMessageUpwards("RemovePicture", this);
	}

	public void RemoveCustomElement(GalleryPicture customPicture)
	{
		// Returns unless this slot holds a gallery picture with a non-empty path equal to the
		// deleted picture's path.
		if (!(galleryPicture != null) || string.IsNullOrEmpty(galleryPicture.path) || !(galleryPicture.path == customPicture.path))
		{
			return;
		}
		RemoveElement();
	}

	public void ShowPicsBar()
	{
		// If the Numbers toggle is on, this selects the first toggle before opening, so the
		// toolbar does not reopen on the numbers grid.
		for (int i = 0; i < ImagesScrollviewCtrl.instance.imagesBarToggles.Length; i++)
		{
			if (ImagesScrollviewCtrl.instance.imagesBarToggles[i].transform.tag == "Numbers" && ImagesScrollviewCtrl.instance.imagesBarToggles[i].GetComponent<UIToggle>().value)
			{
				ImagesScrollviewCtrl.instance.imagesBarToggles[0].GetComponent<UIToggle>().value = true;
				break;
			}
		}
		ImagesScrollviewCtrl.instance.ShowToolbar();
	}

	public void UpdateIndex(int index)
	{
		slotIndex = index;
	}

	public void CheckState()
	{
		if (slotState == SlotState.Picture && pictureUII.enabled)
		{
			pictureUII.isSelected = true;
		}
	}

	public void CheckLabel()
	{
		// An empty number shows the insert label. A non-empty one retags the slot "Numbers" and
		// clears the texture, so picTexture then returns null.
		if (string.IsNullOrEmpty(number))
		{
			insertUIL.enabled = true;
			return;
		}
		base.tag = "Numbers";
		insertUIL.enabled = false;
		pictureUITex.mainTexture = null;
	}

	public IEnumerator GrowUp(float delay)
	{
		float time = 1f;
		yield return new WaitForSeconds(delay);
		iTween.ScaleTo(base.gameObject, Vector3.one, time);
		// The bounce starts 0.1 s before the 1 s scale-up ends.
		yield return new WaitForSeconds(time - 0.1f);
		// Starting by string name lets StopCoroutine cancel an earlier bounce, so punches do not
		// stack.
		StopCoroutine("BounceAnimation");
		StartCoroutine("BounceAnimation");
	}

	public void Bounce()
	{
		if (slotState == SlotState.Insert)
		{
			StopCoroutine("BounceAnimation");
			StartCoroutine("BounceAnimation");
		}
	}

	private IEnumerator BounceAnimation()
	{
		float time = 1f;
		float forceK = 0.3f;
		iTween.PunchScale(base.gameObject, Vector3.one * forceK, time);
		yield return null;
	}

	public void SetAhead()
	{
		StartCoroutine(GoAhead());
	}

	private IEnumerator GoAhead()
	{
		yield return null;
	}

	public void SetBehind()
	{
		StartCoroutine(GoBehind());
	}

	private IEnumerator GoBehind()
	{
		UIPanel panel = GetComponent<UIPanel>();
		int origDepth = panel.depth;
		// Drops the panel to depth -4 for one second, then restores the depth it had.
		panel.depth = -4;
		yield return new WaitForSeconds(1f);
		panel.depth = origDepth;
	}

	public void ShowArrowAnim()
	{
		StartCoroutine("WaitAndShowArrow", 0f);
	}

	private IEnumerator WaitAndShowArrow(float delay)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine("ShowArrow");
	}

	private IEnumerator ShowArrow()
	{
		if (slotState == SlotState.Picture)
		{
			if (picTexture != null || !string.IsNullOrEmpty(number))
			{
				ResetArrowSize();
				if (slotIndex != 3)
				{
					// Speed is twice the max width, so the body grows from 2 to full in about half
					// a second. For example, with a max of 200, speed is 400 px/s, or about 6 px
					// per frame at 60 fps. The int cast drops fractions each frame.
					float speed = arrowBodyMaxWidth * 2;
					while (arrowBody.width < arrowBodyMaxWidth)
					{
						arrowBody.width += (int)(Time.deltaTime * speed);
						yield return new WaitForEndOfFrame();
					}
				}
				else
				{
					// Fill rises at 2 per second, from 0 to 1 in about 0.5 s. Anchors and
					// visibility are refreshed before each frame's increase.
					float speed = 2f;
					while (longArrow.fillAmount < 1f)
					{
						longArrow.UpdateAnchors();
						longArrow.UpdateVisibility(true, true);
						yield return new WaitForEndOfFrame();
						longArrow.fillAmount += Time.deltaTime * speed;
					}
				}
			}
		}
		yield return null;
	}

	public void ResetArrowSize()
	{
		arrowBody.width = 2;
		longArrow.fillAmount = 0f;
	}

	public bool IsArrowVisible()
	{
		bool result = false;
		// A width over 10 on ordinary slots, or a fill over 0.1 on slot 3, counts as visible.
		if ((arrowBody.width > 10 && slotIndex != 3) || (longArrow.fillAmount > 0.1 && slotIndex == 3))
		{
			result = true;
		}
		return result;
	}
}
