/*
 * Makes a play-mode pin pulse its glow, and when the glow is switched off, slides a card with the
 * pin's name from the left onto a card pile. Start loops an iTween value from 0 to 1 and back,
 * which HandleGlow turns into the glow's alpha. Cards go into the static cardsQueue shared by all
 * pins; when a card's move ends, Flush destroys all but the newest, and FlushAll clears them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DorriBexHotspotPinPlayer : MonoBehaviour
{
    public static Queue<GameObject> cardsQueue = new Queue<GameObject>();

    public SpriteRenderer glow;
    public DorriBexHotspotCard card;
    public Transform cardPile;

    public bool isGlowing
    {
        get
        {
            return glow.enabled;
        }
        set
        {
            bool previousIsGlowing = glow.enabled;

            glow.enabled = value;

            // Only an on-to-off change spawns a card; switching off a glow that is already off
            // does nothing more.
            if (!value && previousIsGlowing)
            {
                DisplayName();
            }
        }
    }

    private string pinName
    {
        get
        {
            // Identity of the first ClickListener on this object or its children, or an empty
            // string if none is found.
            try { return GetComponentInChildren<ClickListener>().identity; }
            catch { return string.Empty; }
        }
    }

    void Start()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", 0.5f
            , "from", 0f
            , "to", 1f
            , "onupdate", "HandleGlow"
            , "easetype", iTween.EaseType.easeInOutSine
            , "looptype", iTween.LoopType.pingPong
        ));
    }

    private Color c = Color.white;

    void HandleGlow(float f)
    {
        if (glow == null || !glow.enabled)
        {
            return;
        }

        c.a = f;
        glow.color = c;
    }

    public static void FlushAll()
    {
        while (cardsQueue.Count > 0)
        {
            Destroy(cardsQueue.Dequeue());
        }
    }

    void DisplayName()
    {
        if (card == null || cardPile == null)
        {
            return;
        }

        Vector3 pos = cardPile.position;
        // The card starts 3 units left of the pile and moves onto it over 0.5 s.
        pos.x -= 3;

        DorriBexHotspotCard illiCard = Instantiate(card, pos, Quaternion.identity) as DorriBexHotspotCard;
        Destroy(illiCard.GetComponent<ScreenAnchor>());
        illiCard.SetName(pinName);

        cardsQueue.Enqueue(illiCard.gameObject);

        iTween.MoveTo(illiCard.gameObject, iTween.Hash(
            "time", 0.5f
            , "position", cardPile.position
            , "oncompletetarget", gameObject
            , "oncomplete", "Flush"
        ));
    }

    void Flush()
    {
        // Keeps only the last card queued; three names shown in quick succession leave just the
        // third.
        while (cardsQueue.Count > 1)
        {
            Destroy(cardsQueue.Dequeue());
        }
    }
}
