/*
 * Drives one playable flashcard with two faces, a picture with a caption and a text description,
 * which flip by squashing one face to zero width and then widening the other. The public state
 * setter, FlipCard and FlipCardTip all go through ChangeState, which starts the hide and show
 * coroutines and then records the new face. The isAnimating flag is set by those coroutines and by
 * the feedback routines. It paces Update's repeated flipping while the card is exulting and keeps
 * feedback effects from overlapping. Choose hands the card to the shared FlashcardsPlayerCtrl
 * instance, GrowUp can set its gameReady flag and RemoveAway clears its removingCard flag.
 */
using System.Collections;
using UnityEngine;

public class FlashcardCard : MonoBehaviour
{
    public enum FlashcardState
    {
        Image,
        Description,
    };

    /// <summary>
    /// Backing field for flashcardState. ChangeState writes it only after starting the face
    /// coroutines, so those coroutines still see the outgoing face.
    /// </summary>
    public FlashcardState _flashcardState;

    public UITexture cardUITex;
    public UILabel cardUIL;
    public TweenColor cardTexTC;

    public UILabel descriptionLabel;
    public UITexture backUITex;
    public UILabel backUIL;
    public TweenColor cardDescrTC;

    public ParticleSystem greenFeedbackPS;

    /// <summary>
    /// Seconds for one half of a flip. A full flip hides one face and then shows the other, so it
    /// takes 2 × 0.325 = 0.65 s.
    /// </summary>
    float flipTime = 0.325f;

    private Texture _image;

    public Texture cardTex
    {
        get { return _image; }
        set
        {
            // The picture is assigned to both the front and back textures, so the two always carry
            // the same image, and null clears both.
            backUITex.mainTexture = cardUITex.mainTexture = _image = value;
        }
    }

    private string _imageText;

    public string cardText
    {
        get { return _imageText; }
        set
        {
            // The caption is mirrored onto both labels in the same way as the picture.
            backUIL.text = cardUIL.text = _imageText = value;
        }
    }

    private string _description;
    public string cardDescription
    {
        // Null and empty both come back as string.Empty, so callers never receive null.
        get { return _description != null && !string.IsNullOrEmpty(_description) ? _description : string.Empty; }
        set
        {
            descriptionLabel.text = _description = value;
        }
    }

    private UIButton cardBtn;
    private UIPanel cardPanel;
    public AudioSource aS;

    private bool isAnimating;
    /// <summary>
    /// While true, Update flips the card again each time a flip finishes, and ChangeState keeps the
    /// button disabled.
    /// </summary>
    public bool isExulting;

    public FlashcardState flashcardState
    {
        get { return _flashcardState; }
        set { ChangeState(value); }
    }

    private Color greyOverlay;

    void Awake()
    {
        // A grey of 180/255, about 0.71, used as the dimmed start colour when a face tints back to
        // white.
        greyOverlay = new Color(180 / 255f, 180 / 255f, 180 / 255f, 1f);

        cardBtn = GetComponent<UIButton>();
        cardPanel = GetComponent<UIPanel>();
        aS = GetComponent<AudioSource>();

        // Reset collapses both faces, so a new card shows neither face until ChangeState is
        // called.
        Reset();
    }

    void Update()
    {
        // Checking isAnimating lets each flip run its full 0.65 s before the next one starts. The
        // show coroutines set the flag on their first step, which runs before StartCoroutine
        // returns.
        if (isExulting && !isAnimating)
        {
            FlipCard();
        }
    }

    public void SetDepth(int d)
    {
        cardPanel.depth = d;
    }

    /// <summary>
    /// Shows the requested face and records it. The button is clickable only on the picture face
    /// and only while the card is not exulting. ShowCardImage and ShowCardDescription read
    /// flashcardState before _flashcardState is assigned here. Asking for the face already shown
    /// therefore skips the hide step and just replays the show animation.
    /// </summary>
    public void ChangeState(FlashcardState state)
    {
        switch(state)
        {
            case FlashcardState.Image:
            ShowCardImage();
            break;
            case FlashcardState.Description:
            ShowCardDescription();
            break;
            default:
            break;
        }

        _flashcardState = state;
        cardBtn.isEnabled = (_flashcardState == FlashcardState.Image && !isExulting) ? true : false;
    }

    public void SetImage(Texture tex)
    {
        cardTex = tex;
    }

    public void SetImageText(string text)
    {
        cardText = text;
    }

    public void SetDescription(string description)
    {
        cardDescription = description;
    }

    public void SetType(string type)
    {
    }

    /// <summary>
    /// Applies the texture and the description, and leaves the caption as it was.
    /// </summary>
    public void Set(Texture tex, string d, string type)
    {
        SetImage(tex);
        SetDescription(d);
    }

    public void Reset()
    {
        // A scale of (0,1,0) gives the face zero width, which is the starting point the show
        // tweens widen from.
        descriptionLabel.transform.localScale = new Vector3(0f, 1f, 0f);
        cardDescription = null;
        cardUITex.transform.localScale = new Vector3(0f, 1f, 0f);
        cardTex = null;
        cardText = null;
    }

    public bool IsImage()
    {
        return _flashcardState == FlashcardState.Image;
    }

    public bool IsDescription()
    {
        return _flashcardState == FlashcardState.Description;
    }

    public void FlipCard()
    {
        if (flashcardState == FlashcardState.Image)
        {            
            ChangeState(FlashcardState.Description);
        }
        else
        {            
            ChangeState(FlashcardState.Image);
        }
    }

    /// <summary>
    /// Performs the same flip as FlipCard, but afterwards enables the button whenever the picture
    /// face is up, even while exulting.
    /// </summary>
    public void FlipCardTip()
    {
        if (flashcardState == FlashcardState.Image)
        {
            ChangeState(FlashcardState.Description);
        }
        else
        {
            ChangeState(FlashcardState.Image);
        }

        cardBtn.isEnabled = IsImage();
    }

    public void Choose()
    {
        FlashcardsPlayerCtrl.instance.CheckCardValidity(this);
    }

    /// <summary>
    /// Entrance animation: from zero width, waits delay, grows to full size over 1 s, bounces, and
    /// 1 s later marks the game ready if the card is on its description face. With a delay of 0.5,
    /// growth ends at 1.5 s, the bounce starts at 1.51 s and the ready check runs at 2.51 s.
    /// </summary>
    public IEnumerator GrowUp(float delay)
    {
        transform.localScale = new Vector3(0f, 1f, 0f);

        float time = 1f;        

        yield return new WaitForSeconds(delay);
        iTween.ScaleTo(gameObject, Vector3.one, time);

        yield return new WaitForSeconds(time + 0.01f);
        StartCoroutine(BounceAnimation());        

        yield return new WaitForSeconds(1f);

        if (IsDescription() && !FlashcardsPlayerCtrl.instance.gameReady)
        {
            FlashcardsPlayerCtrl.instance.gameReady = true;
        }
    }

    /// <summary>
    /// Punches the scale by 0.3 on each axis over 1 s. The coroutine only starts the iTween and
    /// ends after one frame.
    /// </summary>
    public IEnumerator BounceAnimation()
    {
        float time = 1f;
        float forceK = .3f;        

        iTween.PunchScale(gameObject, Vector3.one * forceK, time);
        yield return null;
    }

    /// <summary>
    /// When the description is up, it is hidden first and the picture waits flipTime before
    /// growing, so the two halves run one after the other.
    /// </summary>
    void ShowCardImage()
    {
        var delay = 0f;

        if (flashcardState == FlashcardState.Description)
        {
            StartCoroutine("HideDescription");
            delay = flipTime;
        }
        StartCoroutine("ShowImage", delay);
    }

    IEnumerator ShowImage(float delay)
    {
        isAnimating = true;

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
        
        // Records the picture face at the start of the flip, while ShowDescription records its
        // face only after the wait.
        _flashcardState = FlashcardState.Image;
       
        // isAnimating stays true until the delayed tween has finished: 0.325 s without a hide step
        // and 0.65 s with one.
        yield return new WaitForSeconds(delay + flipTime);
        isAnimating = false;
    }

    IEnumerator HideImage()
    {
        // Waits one frame, then squashes the picture to zero width while tinting it from white to
        // grey.
        yield return null;
        iTween.ScaleTo(cardUITex.gameObject, iTween.Hash(
            "scale", new Vector3(0f, 1f, 0f),
            "time", flipTime,
            "easetype", iTween.EaseType.easeInExpo
        ));

        cardTexTC.from = Color.white;
        cardTexTC.to = greyOverlay;
        cardTexTC.ResetToBeginning();
        cardTexTC.PlayForward();
    }

    void ShowCardDescription()
    {
        var delay = 0f;

        if (flashcardState == FlashcardState.Image)
        {
            StartCoroutine("HideImage");
            delay = flipTime;
        }
        StartCoroutine("ShowDescription", delay);
    }

    IEnumerator ShowDescription(float delay)
    {
        isAnimating = true;

        iTween.ScaleTo(descriptionLabel.gameObject, iTween.Hash(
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
        _flashcardState = FlashcardState.Description;
        isAnimating = false;
    }

    IEnumerator HideDescription()
    {
        yield return null;
        iTween.ScaleTo(descriptionLabel.gameObject, iTween.Hash(
            "scale", new Vector3(0f, 1f, 0f),
            "time", flipTime,
            "easetype", iTween.EaseType.easeInExpo
        ));

        cardDescrTC.from = Color.white;
        // The hidden description fades to grey at about half alpha (128/255).
        cardDescrTC.to = new Color(180 / 255f, 180 / 255f, 180 / 255f, 128 / 255f);
        cardDescrTC.ResetToBeginning();
        cardDescrTC.PlayForward();
    }

    /// <summary>
    /// Runs only when no other animation holds isAnimating. It straightens any rotation left by a
    /// negative shake, plays the particles and sound, and bounces the card.
    /// </summary>
    public IEnumerator ShowPositiveFeedback()
    {
        if (!isAnimating)
        {
            isAnimating = true;

            StopCoroutine("ShowNegativeFeedback");
            var newRot = transform.localRotation;
            newRot = Quaternion.Euler(Vector3.zero);
            transform.localRotation = newRot;
            greenFeedbackPS.Play();
            aS.Play();

            StartCoroutine(BounceAnimation());

            yield return new WaitForSeconds(0.5f);
            // Reveals the other side 0.5 s after the success bounce starts.
            // The flip itself holds isAnimating until it ends.
            isAnimating = false;
            FlipCard();
        }
    }

    public IEnumerator ShowNegativeFeedback()
    {
        // The shake and the red tint pulse last 1 s in total, and during that time isAnimating
        // blocks other feedback and flips.
        if (!isAnimating)
        {
            isAnimating = true;

            // The error sound plays only while the picture face is up.
            if(IsImage())
            {
                BucketSoundMgr.instance.PlayError();
            }

            float forceK = 21f;

            // Shakes the rotation by up to 21 degrees on each axis for 0.5 s.
            iTween.ShakeRotation(gameObject, Vector3.one * forceK, 0.5f);

            cardTexTC.from = Color.white;
            // Tints the picture to red over the first half, then back to white over the second
            // half.
            cardTexTC.to = new Color(241 / 255f, 68 / 255f, 34 / 255f, 1f);
            cardTexTC.ResetToBeginning();
            cardTexTC.PlayForward();

            yield return new WaitForSeconds(0.5f);

            cardTexTC.from = new Color(241 / 255f, 68 / 255f, 34 / 255f, 1f);
            cardTexTC.to = Color.white;
            cardTexTC.ResetToBeginning();
            cardTexTC.PlayForward();

            yield return new WaitForSeconds(0.5f);

            isAnimating = false;
        }
    }

    /// <summary>
    /// Celebrates and removes the card: straightens and bounces it, waits delay, enlarges it to
    /// 1.25 × over 0.5 s and slides it to world x = -2 at its current height over 0.5 s. It then
    /// clears the controller's removingCard flag and destroys the object. With a delay of 1, the
    /// object is gone about 2.02 s after the call.
    /// </summary>
    public IEnumerator RemoveAway(float delay)
    {
        StopCoroutine("ShowNegativeFeedback");
        var newRot = transform.localRotation;
        newRot = Quaternion.Euler(Vector3.zero);
        transform.localRotation = newRot;
        greenFeedbackPS.Play();

        StartCoroutine(BounceAnimation());

        float time = 0.5f;

        yield return new WaitForSeconds(delay);
        iTween.ScaleTo(gameObject, Vector3.one * 1.25f, time);

        yield return new WaitForSeconds(time + 0.01f);
        iTween.MoveTo(gameObject, new Vector2(-2f, transform.position.y), time);

        yield return new WaitForSeconds(time + 0.01f);
        FlashcardsPlayerCtrl.instance.removingCard = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// Puts the card into celebration. With isExulting set, Update flips it repeatedly from now on,
    /// and ChangeState keeps the button disabled.
    /// </summary>
    public IEnumerator Exult()
    {
        isExulting = true;

        cardBtn.isEnabled = false;

        StopCoroutine("ShowNegativeFeedback");
        var newRot = transform.localRotation;
        newRot = Quaternion.Euler(Vector3.zero);
        transform.localRotation = newRot;
        greenFeedbackPS.Play();
        aS.Play();

        StartCoroutine(BounceAnimation());

        yield return null;
    }
}
