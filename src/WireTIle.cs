/*
 * Represents one rotatable grid tile and answers which neighbours it opens to at its current
 * rotation. The open sides are stored per quarter turn in o0 to o270, and links picks one set from
 * the transform's z angle. A click rotates the tile a quarter turn clockwise, and the renderers
 * whose names contain "light" act as its on/off state, read through isON and set by the long-named
 * setter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class WireTile : MonoBehaviour
{

    public TrainingGarage.TileType type;
    public GameObject batteryWireSide;
    public GameObject batteryWireVertical;

    //Open Sides expressed as vector from the wire center
    public Vector2[] o0;
    public Vector2[] o90;
    public Vector2[] o180;
    public Vector2[] o270;

    [HideInInspector]
    public int row = 0;
    [HideInInspector]
    public int column = 0;

    public AudioClip rotationSound;

    private List<SpriteRenderer> lightenedWires = new List<SpriteRenderer>();

    void Start()
    {
        try
        {
            GetComponent<ClickListener>().OnElementClicked += HandleClicks;
        }
        catch { }
        FindLightenedWires();
        SetQuellaCosaCheEsceDallaBatteriaEAccendeLeCoseElettriche(false);
    }

    /// <summary>
    /// Battery tiles always count as on; other tiles report the first lit renderer, and tiles with
    /// none are off.
    /// </summary>
    public bool isON
    {
        get
        {
            if (type == TrainingGarage.TileType.Source)
                return true;
            if (lightenedWires.Count == 0)
                return false;
            return lightenedWires[0].enabled;
        }
    }

    public Vector2[] links
    {
        get
        {
            float angle = Mathf.Floor(transform.eulerAngles.z);//per evitare differenze strane di float
            if (angle < 0)
            {
                //per rendere positivi gli angoli negativi
                angle = Mathf.Abs(360 - angle) % 360;
            }
            // Each bucket covers 90 degrees centred on a quarter turn; a tile at 89.7 floors to 89
            // and uses o90.
            if (angle >= 315 || angle < 45)
            {
                return o0;
            }
            if (angle >= 45 && angle < 135)
            {
                return o90;
            }
            if (angle >= 135 && angle < 225)
            {
                return o180;
            }

            return o270;

        }
    }

    /// <summary>
    /// Battery tiles keep their sprites unchanged.
    /// </summary>
    public void SetQuellaCosaCheEsceDallaBatteriaEAccendeLeCoseElettriche(bool appicciata)
    {
        if (type == TrainingGarage.TileType.Source)
            return;
        foreach (SpriteRenderer r in lightenedWires)
            if (r != null)
                r.enabled = appicciata;
    }

    /// <summary>
    /// Returns the first of 270, 90 and 180 whose openings contain every needed link, falling back
    /// to zero, which o0 is assumed to cover.
    /// </summary>
    public Vector3 GetRotation(Vector2[] linksNeeded)
    {
        if (HasAll(o270, linksNeeded))
            return Vector3.forward * 270;
        if (HasAll(o90, linksNeeded))
            return Vector3.forward * 90;
        if (HasAll(o180, linksNeeded))
            return Vector3.forward * 180;
        return Vector3.zero;
    }

    #region EventsHandling

    void HandleClicks(ClickListener sender)
    {
        if (sender.gameObject.GetInstanceID() != gameObject.GetInstanceID())
            return;
        StartCoroutine(RotateCW());
    }

    /// <summary>
    /// The collider is off during the animation so clicks cannot stack rotations. Sorting order
    /// rises by 3 to draw above neighbours and is restored afterwards. RotateBy's -0.25 is a
    /// quarter turn clockwise.
    /// </summary>
    IEnumerator RotateCW()
    {
        GetComponent<Collider2D>().enabled = false;
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
            r.sortingOrder += 3;
        iTween.ScaleTo(gameObject, Vector3.one * 1.3f, 0.1f);
        if (rotationSound != null)
            AudioSource.PlayClipAtPoint(rotationSound, Vector3.zero);
        yield return new WaitForSeconds(0.15f);
        iTween.RotateBy(gameObject, iTween.Hash("time", 0.5f, "z", -0.25f, "easetype", iTween.EaseType.easeOutElastic));
        yield return new WaitForSeconds(0.5f);
        iTween.ScaleTo(gameObject, Vector3.one, 0.1f);
        if (rotationSound != null)
            AudioSource.PlayClipAtPoint(rotationSound, Vector3.zero);
        yield return new WaitForSeconds(0.1f);
        foreach (Renderer r in rs)
            r.sortingOrder -= 3;
        GetComponent<Collider2D>().enabled = true;
        Vector2[] k = links;
    }
    #endregion
    /// <summary>
    /// Rebuilt on demand, because the lamp gets a reparented cable after Start.
    /// </summary>
    public void FindLightenedWires()
    {
        lightenedWires.Clear();
        foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>())
            if (r.name.ToLower().Contains("light"))
                lightenedWires.Add(r);
    }
    #region Utility
    /// <summary>
    /// True when every target vector occurs in source; an empty target gives true.
    /// </summary>
    bool HasAll(Vector2[] source, Vector2[] target)
    {
        bool result = true;

        foreach (Vector2 a in target)
        {
            if (System.Array.IndexOf(source, a) < 0)
            {
                result = false;
                break;
            }
        }
        return result;
    }
    #endregion

}
