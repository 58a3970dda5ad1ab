/*
 * Moves the object to the nearer left or right edge of the camera's view, and optionally to the
 * nearer top or bottom edge, keeping distanceFromBorder inside that edge. Awake computes the
 * target once from the current position. Anchor then moves there instantly, or with a half-second
 * iTween move when smoothAnchor is set, and it recomputes the target first only when forceRefresh
 * is true.
 */
using UnityEngine;


public class ScreenAnchor : MonoBehaviour 
{
    public bool anchorX = true;
    public bool anchorY = false;
    public bool anchorOnStart = true;

    public bool smoothAnchor = false;

    public Camera referenceCamera = null;

    public Vector2 distanceFromBorder;

    Rect screen;

    Vector3 anchorPosition = Vector3.zero;
    public Vector3 anchor { get { return anchorPosition;} }

    void Awake()
    {
        // Unity's overloaded bool test treats a destroyed camera as missing. Setting a true null
        // lets the later ?? fall back to Camera.main, because ?? checks only C# null.
        if (!referenceCamera)
            referenceCamera = null;

        UpdateAnchorPoint();
    }

    void Start()
    {
        if (anchorOnStart)
            Anchor(false);
    }

    public void Anchor(bool forceRefresh = false)
    {
        if (forceRefresh)
            UpdateAnchorPoint();

        if (smoothAnchor)
            iTween.MoveTo(  gameObject, 
                            iTween.Hash("time", 0.5f, 
                                        "position", anchorPosition, 
                                        "easetype", iTween.EaseType.easeOutSine));
        else
            transform.position = anchorPosition;
    }

    
    void UpdateAnchorPoint()
    {
        // The screen rect's width and height fields are filled with the top-right corner's x and
        // y, not with sizes.
        Vector3 temp = (referenceCamera ?? Camera.main).ScreenToWorldPoint(Vector3.zero);
        screen.x = temp.x;
        screen.y = temp.y;

        temp = (referenceCamera ?? Camera.main).ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        screen.width = temp.x;
        screen.height = temp.y;

        anchorPosition = transform.position;

        Vector2 middle = Vector2.zero;
        // Example: if the view spans x from -5 to 5, the middle is 0. An object at x 2 then goes
        // to 5 minus distanceFromBorder.x, and one at -1 goes to -5 plus it.
        middle.x = screen.x + (screen.width - screen.x) * 0.5f;
        middle.y = screen.y + (screen.height - screen.y) * 0.5f;

        if (anchorX)
        {
            anchorPosition.x = anchorPosition.x >= middle.x ? screen.width - distanceFromBorder.x : screen.x + distanceFromBorder.x;
        }
        if (anchorY)
        {
            anchorPosition.y = anchorPosition.y >= middle.y ? screen.height - distanceFromBorder.y : screen.y + distanceFromBorder.y;
        }
    }
}
