/*
 * Manages one editable flashcard slot in the editor. The slot moves from a blank or add
 * placeholder to a two-faced card. Its picture face takes either a picture from a scroll-view card
 * or typed text, and its other face takes a description. ChangeState swaps which child objects are
 * active and starts squash-and-widen flip coroutines, and the editor's selected card decides
 * whether the images toolbar reacts. The cardTex setter links the slot to the scroll-view card
 * that supplied its picture and re-enables that card's button when the picture is cleared or
 * replaced. MoveToCenter and MoveBack work as a pair: the first raises the panel depth, saves the
 * position and shows the overlay, and the second undoes them.
 */
using System.Collections;
using UnityEngine;
using ArabicSupport;

public class FlashcardSlot : MonoBehaviour
{
    public enum FlashcardSlotState
    {
        Blank,
        Add,
        Image,
        Description,
    };

    public enum CardPosition
    {
        Row,
        Focus,
        Tweening
    };

    /// <summary>
    /// Backing field for flashcardState. ChangeState assigns it last, after the show coroutines
    /// have already read it.
    /// </summary>
    public FlashcardSlotState _flashcardState;

    public GameObject blankCardGO;
    public GameObject addCardGO;
    public GameObject theCard;
    public UIToggle cardToggle;

    /// <summary>
    /// The scroll-view card whose picture is on this slot. Its button is re-enabled when the slot
    /// lets the picture go.
    /// </summary>
    public MBFScrollviewCard sviewCard;

    public UITexture cardUITex;
    public UIInput cardUII;
    public UILabel cardUILShadow;
    public UILabel cardTexTipLabel;
    public TweenColor cardTexTC;
    public GameObject cardEditGO;
    public UIButton cardFlipBtn;

    float flipTime = 0.325f;

    private Texture _image;    
    public Texture cardTex
    {
        get { return _image; }
        set
        {
            // Clearing the picture releases the source card, so its button becomes usable again.
            if (value == null && sviewCard != null)
            {
                sviewCard.EnableButton();
                sviewCard = null;
            }

            cardUITex.mainTexture = _image = value;
        }
    }

    private string _imageName = string.Empty;

    public string cardTexName
    {
        get 
        {
            string n = string.Empty;
            // An explicit name takes priority, and otherwise the current texture's own name is
            // returned.
            if (string.IsNullOrEmpty(_imageName))
            {
                n = _image.name;
            }
            else
            {
                n = _imageName;
            }
            return n; 
        }
        set { _imageName = value; }
    }

    public UIInput cardDescriptionInput;
    public UILabel descriptionLabel;
    public UITexture cardDescrUITex;
    public TweenColor cardDescrTC;
    public GameObject cardBaseGO;

    private string _description;

    public string cardDescription
    {
        // Null and empty both read as string.Empty.
        get { return _description != null && !string.IsNullOrEmpty(_description) ? _description : string.Empty; }
        set
        {
            descriptionLabel.text = _description = value;
        }
    }

    private UIPanel cardPanel;
    private bool isAnimating;

    public FlashcardSlotState flashcardState
    {
        get { return _flashcardState; }
        set { ChangeState(value); }
    }

    private Color greyOverlay;
    private CardPosition _cardPos;
    /// <summary>
    /// Row position saved by MoveToCenter and restored by MoveBack.
    /// </summary>
    private Vector3 originalPos = Vector3.zero;

    public CardPosition cardPos
    {
        get { return _cardPos; }
    }

    void Awake()
    {
        // Grey start colour used by the show tints.
        greyOverlay = Color.gray;

        cardPanel = GetComponent<UIPanel>();

        Reset();
    }

    void Update()
    {
        // Keeps exactly one of the two colliders active. A selected slot takes clicks on its
        // description input, and an unselected one takes clicks on its toggle so it can be
        // selected. Colliders are changed only when the toggle state has changed.
        if (cardToggle.value)
        {
            if (!cardDescriptionInput.collider.enabled)
            {
                cardDescriptionInput.collider.enabled = true;
                cardToggle.collider.enabled = false;
            }
        }
        else
        {
            if (cardDescriptionInput.collider.enabled)
            {
                cardDescriptionInput.collider.enabled = false;
                cardToggle.collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Selects this slot in its toggle and also as the editor's selectedCard, which ChangeState
    /// compares against.
    /// </summary>
    public void SetAsCurrent()
    {        
        cardToggle.value = true;
        FlashcardsEditor.instance.selectedCard = this;
    }

    public void SelectToggle()
    {
        if (cardToggle.value)
        {
            SetAsCurrent();
        }
    }

    public void SetDepth(int d)
    {
        cardPanel.depth = d;
    }

    public void ChangeState(FlashcardSlotState state)
    {
        // Every state change hides the edit controls, and ShowImage and ShowDescription turn them
        // back on when their flip ends.
        cardEditGO.SetActive(false);

        if (state != FlashcardSlotState.Blank)
        {
            blankCardGO.SetActive(false);
        }

        if (state != FlashcardSlotState.Add)
        {
            addCardGO.SetActive(false);
        }

        if (state != FlashcardSlotState.Image && state != FlashcardSlotState.Description)
        {
            theCard.SetActive(false);
        }

        switch(state)
        {
            case FlashcardSlotState.Blank:
                blankCardGO.SetActive(true);
            break;
            case FlashcardSlotState.Add:
                addCardGO.SetActive(true);
            break;
            case FlashcardSlotState.Image:
                theCard.SetActive(true);
                // Only the selected slot drives the images toolbar. The fifth toggle's button is
                // enabled for the picture face, and for the description face it is disabled and
                // the toolbar is hidden.
                if (FlashcardsEditor.instance.selectedCard.GetInstanceID() == this.GetInstanceID())
                {
                    MBFImagesScrollviewCtrl.instance.imagesBarToggles[4].GetComponent<UIButton>().isEnabled = true;
                }
                ShowCardImage();
                break;
            case FlashcardSlotState.Description:
                theCard.SetActive(true);
                if (FlashcardsEditor.instance.selectedCard.GetInstanceID() == this.GetInstanceID())
                {
                    MBFImagesScrollviewCtrl.instance.imagesBarToggles[4].GetComponent<UIButton>().isEnabled = false;
                    MBFImagesScrollviewCtrl.instance.HideToolbar();
                }
                ShowCardDescription();
                break;
            default:
            break;
        }

        _flashcardState = state;
    }

    /// <summary>
    /// Accepts a picture only while the picture face is up and no animation is running. The
    /// previous source card's button is re-enabled before the new card is stored. Any typed text is
    /// cleared and its input made unclickable. The picture is copied onto the description face's
    /// texture, and the GameObject tag takes typeTag.
    /// </summary>
    public void SetImage(MBFScrollviewCard svCard, string typeTag)
    {
        if (_flashcardState == FlashcardSlotState.Image && !isAnimating)
        {
            if (sviewCard != null)
            {
                sviewCard.EnableButton();
            }
            sviewCard = svCard;
            cardTex = sviewCard.cardUITex.mainTexture;
            tag = typeTag;
            cardUII.value = string.Empty;
            cardUII.GetComponent<BoxCollider>().enabled = false;
            cardTexTipLabel.enabled = false;
            cardDescrUITex.mainTexture = cardTex;
            cardUILShadow.text = string.Empty;

            if (!cardFlipBtn.isEnabled)
            {
                cardFlipBtn.isEnabled = true;                
            }
        }        
    }

    /// <summary>
    /// Switches the picture face to typed input by enabling the input, focusing it and making it
    /// clickable. It uses the same face and animation checks as SetImage.
    /// </summary>
    public void SetAlphaNumericImage()
    {
        if (_flashcardState == FlashcardSlotState.Image && !isAnimating)
        {
            cardUII.enabled = true;
            cardUII.isSelected = cardUII.GetComponent<BoxCollider>().enabled = true;

            if (!cardFlipBtn.isEnabled)
            {
                cardFlipBtn.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Mirrors the typed text into the shadow label. Non-empty text replaces any picture, which
    /// releases its source card, and tags the slot as Numbers. Empty text brings the tip label
    /// back.
    /// </summary>
    public void UpdateShadowLabel()
    {
        cardUILShadow.text = cardUII.value;

        if (string.IsNullOrEmpty(cardUII.value))
        {
            cardTexTipLabel.enabled = true;
        }
        else
        {
            cardTexTipLabel.enabled = false;
            if (cardTex != null)
            {
                cardTex = null;
            }
            tag = "Numbers";
        }
    }

    public void SetDescription()
    {
        // Arabic text goes through ArabicFixer, which reshapes the letters for display.
        if (Registry.applicationLanguage == SystemLanguage.Arabic)
        {
            cardDescription = ArabicFixer.Fix(cardDescriptionInput.value);
        }
        else
        {
            cardDescription = cardDescriptionInput.value;
        }

        // Entering a description allows flipping. ShowDescription turns flipping off while the
        // description is empty.
        if (!cardFlipBtn.isEnabled)
        {
            cardFlipBtn.isEnabled = true;
        }
    }

    /// <summary>
    /// Returns the slot to Blank and empties both faces. The hint texts are reloaded from
    /// localisation on every reset.
    /// </summary>
    public void Reset()
    {
        ChangeState(FlashcardSlotState.Blank);

        // (0,1,0) collapses each face to zero width, which is the starting point of the show
        // tweens.
        cardDescriptionInput.transform.localScale = new Vector3(0f, 1f, 0f);
        cardUITex.transform.localScale = new Vector3(0f, 1f, 0f);

        // Setting null here already releases sviewCard through the setter.
        cardTex = null;
        cardDescrUITex.mainTexture = null;
        if (sviewCard != null)
        {
            sviewCard.EnableButton();
            sviewCard = null;
        }

        cardUII.value = string.Empty;
        cardTexName = null;
        cardUILShadow.text = string.Empty;

        cardDescription = null;

        cardTexTipLabel.enabled = true;
        cardTexTipLabel.text = LocalizationService.GetString("MBAddPicture", false);
        cardDescriptionInput.defaultText = LocalizationService.GetString("MBInsertDescription", false);

        cardDescriptionInput.value = null;

        cardToggle.value = false;

        // Flipping stays off until a picture, typed text or a description enables it again.
        cardFlipBtn.isEnabled = false;
    }

    public void CheckToggle()
    {
    }

    /// <summary>
    /// True for the Blank and Add placeholder states, before the slot holds a card.
    /// </summary>
    public bool IsStillASlot()
    {
        return _flashcardState == FlashcardSlotState.Blank || _flashcardState == FlashcardSlotState.Add;
    }

    public bool IsImage()
    {
        return _flashcardState == FlashcardSlotState.Image;
    }

    public bool IsDescription()
    {
        return _flashcardState == FlashcardSlotState.Description;
    }

    public bool HasBeenSet()
    {
        // A slot counts as complete only with a picture or typed text plus a non-empty
        // description. Either half alone returns false.
        return ((cardTex != null || !string.IsNullOrEmpty(cardUII.value)) && !string.IsNullOrEmpty(cardDescription)) ? true : false;
    }

    public bool IsAnimating()
    {
        return isAnimating;
    }

    public void AddNewFlashcard()
    {
        // Sends AddFlashcard to this object and its parents, with no error if nothing handles it.
        SendMessageUpwards("AddFlashcard", SendMessageOptions.DontRequireReceiver);
    }

    public void Remove()
    {
        FlashcardsEditor.instance.RemoveFlashcard(this);
    }

    public void FlipCard()
    {
        if (flashcardState == FlashcardSlotState.Image)
        {
            ChangeState(FlashcardSlotState.Description);
        }
        else
        {
            ChangeState(FlashcardSlotState.Image);
        }
    }

    /// <summary>
    /// After delay, flips only if no description has been entered. A slot that already has a
    /// description keeps its current face.
    /// </summary>
    public IEnumerator WaitAndFlipCard(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (string.IsNullOrEmpty(cardDescription))
        {
            FlipCard();
        }
    }

    /// <summary>
    /// Starts at zero width, waits 0.25 s, then grows to full size over 1 s.
    /// </summary>
    public IEnumerator GrowUp(float delay)
    {
        transform.localScale = new Vector3(0f, 1f, 0f);
        var time = 1f;
        yield return new WaitForSeconds(0.25f);
        iTween.ScaleTo(gameObject, Vector3.one, time);
    }

    /// <summary>
    /// Relocates the slot: shrinks to nothing over 0.325 s, moves to bornPos over 0.15 s, starts
    /// GrowUp and clears the editor's removing flag. The shrink ends at 0.335 s and the move at
    /// about 0.495 s, when the flag is cleared. The growth then runs from about 0.745 s to 1.745 s.
    /// </summary>
    public IEnumerator DieAndReborn(Vector3 bornPos)
    {
        iTween.ScaleTo(gameObject, Vector3.zero, flipTime);
        yield return new WaitForSeconds(flipTime + 0.01f);
        iTween.MoveTo(gameObject, iTween.Hash("position", bornPos, "time", .15f));

        yield return new WaitForSeconds(.15f + 0.01f);
        StartCoroutine("GrowUp", .151f);

        FlashcardsEditor.instance.removing = false;
    }

    /// <summary>
    /// Waits delay, then slides to newPos over 0.325 s.
    /// </summary>
    public IEnumerator MoveLeft(float delay, Vector3 newPos)
    {               
        yield return new WaitForSeconds(delay);
        iTween.MoveTo(gameObject, iTween.Hash("position", newPos, "time", flipTime));
    }

    IEnumerator BounceAnimation()
    {
        float time = 1f;
        float forceK = .3f;

        iTween.PunchScale(gameObject, Vector3.one * forceK, time);
        yield return null;
    }

    /// <summary>
    /// From the description face, the hide runs first and the picture waits flipTime, so the two
    /// halves run in sequence.
    /// </summary>
    void ShowCardImage()
    {
        var delay = 0f;

        if (flashcardState == FlashcardSlotState.Description)
        {
            StartCoroutine("HideDescription");
            delay = flipTime;
        }
        StartCoroutine("ShowImage", delay);
    }

    IEnumerator ShowImage(float delay)
    {
        isAnimating = true;

        // The new face is recorded before the tween starts, so IsImage is already true during the
        // whole flip.
        _flashcardState = FlashcardSlotState.Image;

        iTween.ScaleTo(cardUITex.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", flipTime,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutExpo
        ));

        cardTexTC.from = greyOverlay;
        cardTexTC.to = Color.white;
        cardTexTC.ResetToBeginning();
        cardTexTC.PlayForward();
        yield return new WaitForSeconds(delay + flipTime);
        // The edit controls come back only once the face is fully shown.
        cardEditGO.SetActive(true);

        isAnimating = false;
    }

    IEnumerator HideImage()
    {
        // Sets isAnimating but never clears it. The ShowDescription started right after it clears
        // the flag when it ends.
        isAnimating = true;

        cardEditGO.SetActive(false);
        iTween.ScaleTo(cardUITex.gameObject, iTween.Hash(
            "scale", new Vector3(0f, 1f, 0f),
            "time", flipTime,
            "easetype", iTween.EaseType.easeInExpo
        ));

        cardTexTC.from = Color.white;
        cardTexTC.to = greyOverlay;
        cardTexTC.ResetToBeginning();
        cardTexTC.PlayForward();
        yield return null;
    }

    void ShowCardDescription()
    {
        var delay = 0f;

        if (flashcardState == FlashcardSlotState.Image)
        {
            StartCoroutine(HideImage());
            delay = flipTime;
        }
        StartCoroutine("ShowDescription", delay);
    }

    IEnumerator ShowDescription(float delay)
    {
        isAnimating = true;

        _flashcardState = FlashcardSlotState.Description;        
        
        iTween.ScaleTo(cardDescriptionInput.gameObject, iTween.Hash(
                   "scale", Vector3.one,
                   "time", flipTime,
                   "delay", delay,
                   "easetype", iTween.EaseType.easeOutExpo
               ));

        cardDescrTC.from = greyOverlay;
        cardDescrTC.to = Color.white;
        cardDescrTC.ResetToBeginning();
        cardDescrTC.PlayForward();

        yield return new WaitForSeconds(delay + flipTime);
        cardEditGO.SetActive(true);

        // An empty description keeps the flip button off and holds isAnimating for another 0.5 s.
        // The slot stays on this face until SetDescription re-enables flipping.
        if (string.IsNullOrEmpty(cardDescription))
        {
            cardFlipBtn.isEnabled = false;
            
            yield return new WaitForSeconds(0.5f);
        }

        isAnimating = false;
    }

    /// <summary>
    /// Waits one frame, hides the edit controls, squashes the description input to zero width and
    /// fades it to grey at half alpha.
    /// </summary>
    IEnumerator HideDescription()
    {
        isAnimating = true;

        yield return null;
        cardEditGO.SetActive(false);
        iTween.ScaleTo(cardDescriptionInput.gameObject, iTween.Hash(
                    "scale", new Vector3(0f, 1f, 0f),
                    "time", flipTime,
                    "easetype", iTween.EaseType.easeInExpo
        ));

        cardDescrTC.from = Color.white;
        cardDescrTC.to = new Color(180 / 255f, 180 / 255f, 180 / 255f, 128 / 255f);
        cardDescrTC.ResetToBeginning();
        cardDescrTC.PlayForward();
    }

    /// <summary>
    /// Enlarges the slot into focus. It adds 10,000,000 to its panel depth so it draws above the
    /// others, shows the black overlay, dims the description texture to 0.25 alpha and saves the
    /// row position. It moves to (0, 0.5, 0) over 0.1625 s, then doubles in size over 0.1625 s.
    /// cardPos stays Tweening until iTween calls SetPosToFocus by name when the scaling ends.
    /// </summary>
    public IEnumerator MoveToCenter()
    {
        isAnimating = true;

        cardEditGO.SetActive(false);
        cardPanel.depth += 10000000;

        MBFPopupMgr.instance.ShowBlackOverlay(true);
        cardDescrUITex.alpha = 0.25f;

        originalPos = transform.position;

        iTween.MoveTo(gameObject, iTween.Hash(
            "position", new Vector3(0f, .5f, 0f),
            "time", flipTime / 2f
        ));
        _cardPos = CardPosition.Tweening;
        yield return new WaitForSeconds((flipTime / 2f) + 0.01f);

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", (Vector3.one *2f),
            "time", (flipTime / 2f),
            "oncomplete", "SetPosToFocus"
        ));

        yield return new WaitForSeconds((flipTime / 2f) + 0.01f);
        isAnimating = false;

        yield return null;
    }

    /// <summary>
    /// Reverses MoveToCenter, taking about 0.345 s in all. It scales back to 1, returns to the
    /// saved position with SetPosToRow as the completion callback and hides the overlay. It then
    /// subtracts the same depth and restores the edit controls.
    /// </summary>
    public IEnumerator MoveBack()
    {
        isAnimating = true;

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", (Vector3.one),
            "time", (flipTime / 2f)    
        ));
        _cardPos = CardPosition.Tweening;
        yield return new WaitForSeconds((flipTime / 2f) + 0.01f);

        iTween.MoveTo(gameObject, iTween.Hash(
            "position", originalPos,
            "time", flipTime / 2f,
            "oncomplete", "SetPosToRow"
        ));

        MBFPopupMgr.instance.ShowBlackOverlay(false);
        yield return new WaitForSeconds((flipTime / 2f) + 0.01f);
        cardPanel.depth -= 10000000;
        cardEditGO.SetActive(true);
        isAnimating = false;
        yield return null;
    }

    /// <summary>
    /// Called by name as iTween's oncomplete target in MoveBack.
    /// </summary>
    void SetPosToRow()
    {
        _cardPos = CardPosition.Row;
    }

    /// <summary>
    /// Called by name as iTween's oncomplete target in MoveToCenter.
    /// </summary>
    void SetPosToFocus()
    {
        _cardPos = CardPosition.Focus;
    }
}
