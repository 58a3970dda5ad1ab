/*
 * Drives a pressure gauge needle for the tyre the air gun is attached to. Setting linkedTyre
 * starts an elastic turn to the pressure angle and, 0.5 s later, easing toward that angle every
 * frame. Clearing it parks the needle at 70 degrees. Once the linked tyre has no open leak, the
 * lights fill one by one and then empty, in a repeating cycle.
 */
using UnityEngine;
using System.Collections;

public class TyreRepairLancett : MonoBehaviour
{
        [Range (0.05f, 5f)]
        public float lightUptime = 0.1f;
        public SpriteRenderer[] lights;
        public SpriteRenderer glow;

        Tyre _linkedTyre;
        bool lerping;

        float lastLightTime;
        float lightOn;
        Transform t;

        public Tyre linkedTyre {
                get { return _linkedTyre; }
                set {
                        _linkedTyre = value;
                        if (_linkedTyre == null) {
                                lerping = false;
                                transform.parent.GetComponent<Animator>().Play("idle");
                                iTween.RotateTo(gameObject, iTween.Hash(	"time", 0.25f,
                                        "z", 70,
                                        "easetype", iTween.EaseType.easeOutBounce));
                        } else {
                                transform.parent.GetComponent<Animator>().Play("idle_bounce");
                                StartCoroutine(PositionLancett());
                        }
                }
        }

        void Awake ()
        {
                t = transform;
        }

        void Update ()
        {
                // The loop condition keeps every light dark while no tyre is linked or the tyre
                // still leaks.
                for (int i = 0; i < lights.Length && (_linkedTyre == null || !_linkedTyre.allPatchesApplied); ++ i) {
                        lights[i].color = Color.clear;
                }

                if (!lerping || _linkedTyre == null)
                        return;
                // The mapped pressure angle is clamped to ±70 and approached by 30% of the
                // remaining turn each frame.
                t.eulerAngles = new Vector3(0, 0, Mathf.LerpAngle(t.eulerAngles.z, Mathf.Clamp(Utils.RangeMapper(_linkedTyre.pressure, 0f, 1f, 50f, -30f), -70, 70), 0.3f));

                if (!_linkedTyre.allPatchesApplied)
                        return;

                if (Time.time - lastLightTime < lightUptime)
                        return;

                int lcount = lights.Length;
                if (lcount == 0)
                        return;
                ++ lightOn;
                for (int i = 0; i < lcount; ++ i) {
                        // Light i is lit when i < lightOn mod (count+1), with one step every
                        // lightUptime seconds. With 3 lights, steps 1, 2 and 3 light one, two and
                        // three lights, step 4 clears all, and the cycle repeats.
                        lights[i].color = i <= lightOn % (lcount + 1) - 1 ? Color.white : Color.clear;
                }
                lastLightTime = Time.time;
        }

        public void Shake ()
        {
                transform.parent.GetComponent<Animator>().Play("bounce");
                if (glow != null) {
                        glow.enabled = true;
                        // KillGlow switches the glow off again after 1 s.
                        Invoke("KillGlow", 1f);
                }
        }

        IEnumerator PositionLancett ()
        {
                if (_linkedTyre == null)
                        yield break;

                iTween.RotateTo(gameObject, iTween.Hash(	"time", 0.5f,
                                                                                "z", Utils.RangeMapper(_linkedTyre.pressure, 0f, 1f, 50f, -30f),
                                                                                "easetype", iTween.EaseType.easeOutElastic));
                yield return new WaitForSeconds(0.5f);
                lerping = true;
        }

        void KillGlow ()
        {
                glow.enabled = false;
        }
}
