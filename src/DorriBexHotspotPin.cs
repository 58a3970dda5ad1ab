/*
 * Drives one editable hotspot pin through three states: it starts in Edit with its text field
 * selected, becomes Draggable once a non-blank label is entered, turns Selected when a drag ends
 * very near or far enough from its start, and goes back to Edit when pressed while Selected.
 * Update reads the first touch each frame into tap, but the press flag downState is set only by
 * MouseDown, and until it is set Update stops after the touch-began check. Every assignment to
 * state runs OnStateChanged, which toggles the collider, edit icons and text field, and its
 * Selected and Edit cases hide the controls of every other pin. Destroying the pin raises
 * OnHotspotDeleted, and completing a label raises OnHotspotSetUp.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class DorriBexHotspotPin : MonoBehaviour
{
    /// <summary>
    /// Edit is where the label is typed, Draggable moves the pin with the touch, and Selected shows
    /// the edit and delete icons.
    /// </summary>
    public enum HotspotState
    {
        Draggable,
        Selected,
        Edit
    }

    /// <summary>
    /// Starts at Edit without running OnStateChanged; Start assigns it again through the property
    /// when a text field exists.
    /// </summary>
    private HotspotState _state = HotspotState.Edit;
    public TextInputBox textInput;

    public SpriteRenderer[] dragArrows;
    public ClickListener[] editStateIcons;

    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does not throw.
    /// </summary>
    public event Action<DorriBexHotspotPin> OnHotspotDeleted = (DorriBexHotspotPin hotspot) => { };
    public event Action<DorriBexHotspotPin> OnHotspotSetUp = (DorriBexHotspotPin hotspot) => { };

    private bool downState;

    /// <summary>
    /// World-space point of the first touch, refreshed each frame a touch exists; the Draggable
    /// branch turns it into the pin's new position.
    /// </summary>
    private Vector3 tap = Vector2.zero;
    private Vector2 initialDragPosition = Vector2.zero;
    /// <summary>
    /// Set in MouseDown as the hit point minus the pin position, and subtracted from tap on every
    /// drag frame.
    /// </summary>
    private Vector2 dragOffset = Vector2.zero;

    private bool _usable;
    public bool usable
    {
        get
        {
            return _usable;
        }
    }

    /// <summary>
    /// Radius of the child circle collider; it sizes the drag bounds, the overlap search and the
    /// push-apart distance.
    /// </summary>
    private float radius;

    RaycastHit2D hit;
    Transform t;

    public HotspotState state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            OnStateChanged();
        }
    }

    private void Awake()
    {
        t = transform;
        // If no child has a CircleCollider2D, the exception is swallowed and radius stays 0.
        try { radius = GetComponentInChildren<CircleCollider2D>().radius; }
        catch { }
    }

    private void Start()
    {
        AlignTextInputField();
        if (textInput != null)
        {
            textInput.OnTextInputCompleted += HandleTextInputCompleted;
            textInput.Select();
            state = HotspotState.Edit;
        }

        foreach (ClickListener l in editStateIcons)
        {
            if (l != null)
            {
                l.OnElementClicked += HandleClicks;
            }
        }
    }

    float cacheF;
    
    private void Update()
    {
        if (Input.touches.Length > 0)
        {
            tap = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
        }

        if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began)
        {
            // A zero-length linecast at the touch point finds a collider on the InputControls
            // layer under the finger; the result is kept in hit for the name check below.
            bool goodHit = hit = Physics2D.Linecast(
				tap
				, tap
				, 1 << LayerMask.NameToLayer("InputControls")
            );
            
            if (_state == HotspotState.Selected)
            {
            	// A tap on nothing, or on a collider whose name matches none of the edit icons,
            	// makes the pin Draggable again; a tap on an icon keeps it Selected so
            	// HandleClicks can act. hit.collider is read only when goodHit is true.
            	if(!goodHit
            		|| new List<ClickListener>(editStateIcons).Find(l => l.name == hit.collider.name) == null
            	)
            	{
            		state = HotspotState.Draggable;
            	}
            }
        }

        if (!downState)
        {
            return;
        }

        if (Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
        {
            // Raise mouse up
            downState = false;
            switch (_state)
            {
                case HotspotState.Draggable:
                    // A release before the 0.15 s delay set in MouseDown cancels the pending call,
                    // so short taps never show the arrows.
                    CancelInvoke("SetDragArrowsVisible");
                    SetDragArrowsVisible(false);

                    // to check for overlap
                    Collider2D[] ovelaps = Physics2D.OverlapCircleAll(
                        t.position
                        , radius * 1.5f
                        , 1 << LayerMask.NameToLayer("InputControls")
                    );

                    List<Collider2D> l = new List<Collider2D>(ovelaps);
                    // Only colliders whose name contains "hotspot", in any case, count as pins.
                    l.RemoveAll(n => !n.name.ToLower().Contains("hotspot"));
                    ovelaps = l.ToArray();
                        
                    // With more than one pin in reach, the first one that is not this object is
                    // taken, and this pin is placed radius * 3 from its center along the line
                    // between them; with radius 0.2 it lands 0.6 units away.
                    if (ovelaps.Length > 1)
                    {
                        int index = 0;
                        if (ovelaps[0].gameObject.GetInstanceID() == gameObject.GetInstanceID())
                        {
                            index = 1;
                        }

                        Vector3 dir = (t.position - ovelaps[index].transform.position).normalized * radius * 3f;
                        t.position = ovelaps[index].transform.position + dir;
                    }

                    // Example with radius 0.2: a move under 0.1 or over 0.4 makes the pin
                    // Selected, while a move of 0.3 leaves it Draggable.
                    cacheF = Vector2.Distance(t.position, initialDragPosition);
                    if(cacheF > 2 * radius || cacheF < 0.1f)
                    {
                        state = HotspotState.Selected;
                    }

                    break;

                case HotspotState.Selected:
                    state = HotspotState.Edit;
                    break;

                case HotspotState.Edit:
                    break;
            }
        }
        else
        {
            // Down button still pressed
            switch (_state)
            {
                case HotspotState.Draggable:
                    // tap is read afresh from the touch every frame, so subtracting dragOffset
                    // here does not build up.
                    tap -= (Vector3)dragOffset; // keep the drag offset from first touch (to avoid jumps)
                    // The bounds shrink by radius so the whole circle stays inside; with radius
                    // 0.2, x stays within -2.035 to 2.035.
                    tap.x = Mathf.Clamp(tap.x, -2.235f + radius, 2.235f - radius); // make sure it stays in bounds
                    tap.y = Mathf.Clamp(tap.y, -1.32f + radius, 2.03f - radius); // make sure it stays in bounds
                    tap.z = -1;
                    t.position = tap;
                    break;

                case HotspotState.Selected:
                    state = HotspotState.Edit;
                    break;

                case HotspotState.Edit:
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        OnHotspotDeleted(this);
    }

    private void AlignTextInputField()
    {
        // Puts the field on the other side of x = 0 from the pin: a local x of 1.2 becomes -1.2
        // when the pin is at positive x, and stays 1.2 otherwise.
        Vector3 offset = textInput.transform.localPosition;
        offset.x = Mathf.Abs(offset.x);
        offset.x *= t.position.x > 0 ? -1 : 1;
        textInput.transform.localPosition = offset;
    }

    /// <summary>
    /// Starts a press by setting downState so Update follows the touch; in Draggable it also
    /// records the start position and offset and schedules the arrows after 0.15 s.
    /// </summary>
    private void MouseDown(RaycastHit2D hit)
    {
        downState = true;
        switch (_state)
        {
            case HotspotState.Draggable:
                initialDragPosition = t.position;
                Invoke("SetDragArrowsVisible", 0.15f);
                dragOffset = hit.point - (Vector2)t.position;
                break;

            case HotspotState.Selected:
                state = HotspotState.Edit;
                break;

            case HotspotState.Edit:
                break;
        }
    }

    private void OnStateChanged()
    {
        switch (_state)
        {
            case HotspotState.Draggable:
                SetEditIconsVisible(false);
                // collider2D is the Collider2D on this GameObject; it is on only while Draggable
                // and turned off in Selected and Edit.
                collider2D.enabled = true;
                break;

            case HotspotState.Selected:
                HideAllOtherPinsFields();
                collider2D.enabled = false;
                SetEditIconsVisible();
                break;

            case HotspotState.Edit:
                HideAllOtherPinsFields();
                AlignTextInputField();
                SetEditIconsVisible(false);
                collider2D.enabled = false;
                if (textInput != null)
                {
                    textInput.gameObject.SetActive(true);
                }
                break;
        }
    }

    void HandleTextInputCompleted(string text)
    {
        // A blank or whitespace-only label deletes the pin, and OnDestroy then raises
        // OnHotspotDeleted.
        if (string.IsNullOrEmpty(text.Trim()))
        {
            Destroy(gameObject);
            return;
        }

        // This is the only place usable becomes true.
        _usable = true;
        OnHotspotSetUp(this);

        state = HotspotState.Draggable;
        if (textInput != null)
        {
            textInput.gameObject.SetActive(false);
        }
    }

    void HandleClicks(ClickListener sender)
    {
        if (_state != HotspotState.Selected)
        {
            return;
        }

        // Icons are told apart by ClickListener.identity, compared case-insensitively, and only
        // while Selected.
        switch (sender.identity.ToLower())
        {
            case "edit":
                state = HotspotState.Edit;
                textInput.Select();
                break;

            case "delete":
                Destroy(gameObject);
                break;
        }
    }

    /// <summary>
    /// Parameterless overload so Invoke can call it by name.
    /// </summary>
    void SetDragArrowsVisible()
    {
        SetDragArrowsVisible(true);
    }

    void SetDragArrowsVisible(bool visible)
    {
        foreach (SpriteRenderer s in dragArrows)
        {
            if (s != null)
            {
                s.enabled = visible;
            }
        }
    }

    // the Edit and Delete buttons for each hotspot
    void SetEditIconsVisible(bool visible = true)
    {
        foreach (ClickListener l in editStateIcons)
        {
            if (l != null)
            {
                l.gameObject.SetActive(visible);
            }
        }
    }

    void HideAllOtherPinsFields()
    {
        // For each pin in the scene other than this one, it ends text editing and hides icons and
        // arrows, so only this pin's controls stay shown.
        DorriBexHotspotPin[] pins = FindObjectsOfType<DorriBexHotspotPin>();

        foreach (DorriBexHotspotPin pin in pins)
        {
            if (pin.gameObject.GetInstanceID() != gameObject.GetInstanceID())
            {
                if (pin.textInput != null)
                {
                    pin.textInput.editing = false;
                }
                pin.SetEditIconsVisible(false);
                pin.SetDragArrowsVisible(false);
            }
        }
    }
}
