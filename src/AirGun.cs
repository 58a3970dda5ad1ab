/*
 * Lets the player drag an air gun off its dock and drop it onto a tyre, where it inflates that
 * tyre. A grab stops tweens, unlinks the lancett, tells the current tyre to stop blowing and
 * slides the dock and button dock aside. A release either snaps the gun onto a tyre found under it
 * or tweens it back to the dock. Both tweens end in EnableDrag, which allows grabbing again and,
 * on a tyre, links the lancett and starts blowing; dragEnabled blocks new grabs while these tweens
 * run.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirGun : MonoBehaviour
{
        public TyreRepairLancett lancett;

        public ScreenAnchor buttonDock;
        public ParticleSystem airLeak;

        public GameObject tutorialAirGun;

        public AudioClip undock;

        /// <summary>
        /// Local position the gun had under its first parent; SendToDock returns the gun to the
        /// dock anchor offset by this value.
        /// </summary>
        Vector3 positionInDock = Vector3.zero;

        Transform dock;
        ScreenAnchor dockAnchor;

        /// <summary>
        /// True from an accepted grab until the touch is released; Update does nothing while it is
        /// false.
        /// </summary>
        bool dragging;
        /// <summary>
        /// Cleared on release and set again only by EnableDrag, so grabs are ignored while the gun
        /// is snapping onto a tyre or flying home.
        /// </summary>
        bool dragEnabled = true;
        bool disable;

        /// <summary>
        /// Offset from the touch to the gun at grab time, so the gun keeps the point where it was
        /// picked up instead of jumping its pivot under the finger.
        /// </summary>
        Vector2 tapOffset = Vector2.zero;

        RaycastHit2D hit;
        Transform t;

        /// <summary>
        /// Filled once, on the first grab, with the tagged objects that carry a Tyre; later grabs
        /// reuse the same list.
        /// </summary>
        List<Tyre> tyres = new List<Tyre>();

        void Awake ()
        {
                t = transform;

                // The parent at startup is taken as the dock for the whole life of the component.
                dock = t.parent;
                if (dock != null) {
                        positionInDock = t.localPosition;
                        dockAnchor = dock.GetComponent<ScreenAnchor>();
                }
        }

        void Update()
        {
                if (!dragEnabled)
                        return;

                if (!dragging)
                        return;

                // Only the first touch drives dragging; no touch at all, or an ended or cancelled
                // first touch, counts as the release.
                if (Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
                        dragEnabled = false;
                        audio.Stop();

                        tyres.ForEach (delegate (Tyre tr) {
                                tr.SendMessage("SetGlow", false, SendMessageOptions.DontRequireReceiver);
                        });

                        if (airLeak != null)
                                airLeak.Stop();

                        // A linecast from a point to itself tests only that point on the "Tyre"
                        // layer, so the gun snaps only when its pivot lies over a tyre collider.
                        hit = Physics2D.Linecast(t.position, t.position, 1 << LayerMask.NameToLayer("Tyre"));
                        if (hit) {
                                // This looping shake lasts until iTween.Stop in MouseDown or
                                // ShakePistol.
                                iTween.ShakeRotation(gameObject, iTween.Hash("time", 0.5f,
                                                                                                "z", 0.5f,
                                                                                                "looptype", iTween.LoopType.loop));
                                // Parenting before the tween makes the local target zero mean the
                                // tyre's centre, and lets EnableDrag find the Tyre through the
                                // parent.
                                t.parent = hit.transform;
                                iTween.MoveTo(gameObject, iTween.Hash("time", 0.25f,
                                                                                                "islocal", true,
                                                                                                "position", Vector3.zero,
                                                                                                "easetype", iTween.EaseType.easeInOutSine,
                                                                                                "oncomplete", "EnableDrag"));
                        } else {
                                hit = Physics2D.Linecast(t.position, t.position, 1 << LayerMask.NameToLayer("Tyre"));
                                if (!hit) {
                                        SendToDock();
                                }
                        }

                        dragging = false;
                        return;
                }

                Vector2 newPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.touches[0].position) + tapOffset;
                // Moves 30% of the remaining distance each frame: 1 unit away gives 0.3 this frame
                // and 0.51 after two, so the gun trails the finger; the step depends on frame
                // rate.
                t.position = Vector3.Lerp(t.position, newPos, 0.3f);
        }

        public void DisableMe() {
                enabled = false;
        }

        void MouseDown()
        {
                // Grabbing is refused once the attached tyre is past 1.1, the level where Tyre
                // starts its overinflation shake.
                if (lancett.linkedTyre != null && lancett.linkedTyre.pressure >= 1.1f)
                        return;

                if (!dragEnabled)
                        return;

                try {
                        // Ends the attach shake or the ShakePistol loop; any exception from
                        // iTween.Stop is swallowed so the grab goes on.
                        iTween.Stop(gameObject);
                } catch { }
                ResetRotation();

                if (undock != null)
                        AudioSource.PlayClipAtPoint(undock, Vector3.zero);

                audio.Play();

                t.rotation = Quaternion.identity;

                if (tyres.Count == 0) {
                        foreach (GameObject go in GameObject.FindGameObjectsWithTag("EnableInTyreRepair")) {
                                if (go.GetComponent<Tyre>() != null)
                                        tyres.Add(go.GetComponent<Tyre>());
                        }
                }

                tyres.ForEach (delegate (Tyre tr) {
                        // Glows tyres below the underinflation limit, 0.95 once tFixes reaches
                        // difficulty C and 0.8 before that. This is the same limit Tyre uses for
                        // ShakeLancett and its deflated sprite: a tyre at 0.9 glows only at
                        // difficulty C.
                        tr.SendMessage("SetGlow", tr.pressure < (TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 0.95f : 0.8f),
                                SendMessageOptions.DontRequireReceiver
                        );
                });

                Vector2 touch = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
                tapOffset = (Vector2)t.position - touch;

                if (lancett != null)
                        lancett.linkedTyre = null;

                // Must come before the parent is cleared: the message travels up from the gun
                // while it is still a child of its tyre, reaching that Tyre's StopBlowing.
                SendMessageUpwards("StopBlowing", SendMessageOptions.DontRequireReceiver);
                t.parent = null;

                // Slides the dock 3 units left, but only when its renderer is visible.
                DockMove(true);

                if (buttonDock != null && buttonDock.renderer != null && buttonDock.renderer.isVisible) {
                        iTween.MoveBy(buttonDock.gameObject, iTween.Hash("time", 0.5f,
                                "x", -3f,
                                "easetype", iTween.EaseType.easeInSine
                        ));
                }

                if (airLeak != null)
                        airLeak.Play();
                dragging = true;
        }

        void DockMove (bool outside)
        {
                if (outside) {
                        if (dock.renderer != null && dock.renderer.isVisible)
                                iTween.MoveBy(dock.gameObject, iTween.Hash("time", 0.25f,
                                        "x", -3f,
                                        "easetype", iTween.EaseType.easeInOutSine
                                ));
                } else {
                        // The way back uses an absolute target, the dock's ScreenAnchor.anchor, so
                        // earlier relative slides leave no offset behind.
                        iTween.MoveTo(dock.gameObject, iTween.Hash("time", 0.25f,
                                "position", dock.GetComponent<ScreenAnchor>().anchor,
                                "easetype", iTween.EaseType.easeInOutSine
                        ));
                }
        }

        void ShakeLancett ()
        {
                // The tutorial prefab appears only before any fix is counted; Tyre broadcasts this
                // message when pressure crosses the underinflation limit.
                if (TrainingGarageRegistry.tFixes == 0 && tutorialAirGun != null)
                        Instantiate(tutorialAirGun, t.position, Quaternion.identity);
                lancett.Shake();
        }

        void EnableDrag()
        {
                // Called when either the snap-to-tyre tween or the return-to-dock tween ends; a
                // parent without a Tyre gets ShakePistol instead of blowing.
                if (t.parent != null) {
                        Tyre tyre = t.parent.GetComponent<Tyre>();
                        if (tyre != null) {
                                if (lancett != null)
                                        lancett.linkedTyre = tyre;
                                SendMessageUpwards ("StartBlowing", SendMessageOptions.DontRequireReceiver);
                                if (buttonDock != null)
                                        buttonDock.Anchor(false);
                        } else {
                                ShakePistol();
                        }
                }

                dragEnabled = true;
        }

        void SendToDock ()
        {
                t.parent = dock;

                iTween.MoveTo(gameObject, iTween.Hash(	"time", 1f,
                        "position", dockAnchor.anchor + positionInDock,
                        "easetype", iTween.EaseType.easeInOutSine,
                        "oncomplete", "EnableDrag"
                ));

                DockMove(false);

                if (buttonDock != null && buttonDock.renderer != null && buttonDock.renderer.isVisible) {
                        iTween.MoveBy(buttonDock.gameObject, iTween.Hash("time", 0.5f,
                                "x", -3f,
                                "easetype", iTween.EaseType.easeInSine
                        ));
                }

                // Once MarkToDisable has run, the component removes itself right after starting
                // the return tweens, so the gun takes no more grabs.
                if (disable)
                        DestroyImmediate(this);
        }

        void MarkToDisable ()
        {
                disable = true;
        }

        void ShakePistol ()
        {
                try {
                        iTween.Stop(gameObject);
                } catch { }
                ResetRotation();

                // After a 0.5 s delay, the gun bounces 0.2 up in a loop until the next iTween.Stop
                // in MouseDown.
                iTween.PunchPosition(gameObject, iTween.Hash("time", 1f,
                                               "delay", 0.5f,
                                               "y", 0.2f,
                                               "easetype", iTween.EaseType.easeOutBounce,
                                               "looptype", iTween.LoopType.loop,
                                               "oncomplete", "ResetRotation"));
        }

        void ResetRotation ()
        {
                t.rotation = Quaternion.identity;
        }
}
