/*
 * Keeps a tyre's pressure and its leaks for the repair minigame. SetupPunctures opens a few of the
 * child particle systems as leaks, lowers the pressure and shrinks the sprite. Fix lays a patch,
 * and when the patch tween ends, _Fix closes that leak. While blowing, pressure rises only once no
 * leak is open: it triggers ShakeLancett at the underinflation limit, a scale shake at 1.1, and a
 * burst at 1.25 that resets pressure and reopens the patched leaks. Blowing is switched by
 * messages from the air gun and the blow button.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class Tyre : MonoBehaviour
{
        [Range (0f, 1f)]
        public float pressure = 1f;
        public Sprite[] patch;
        public Sprite deflated;
        public Transform tyreSprite;
        public AudioClip patchPositioned;
        public AudioClip explosion;

        /// <summary>
        /// True when no leak is open, and also while punctures is empty, that is before
        /// SetupPunctures or when it found no particle systems.
        /// </summary>
        public bool allPatchesApplied {
                get { return !punctures.ContainsValue(false); }
        }

        /// <summary>
        /// Maps each child particle system to whether it is closed; the open punctures start as
        /// false.
        /// </summary>
        Dictionary<ParticleSystem, bool> punctures = new Dictionary<ParticleSystem, bool> ();
        /// <summary>
        /// The same systems in child order; the burst code reopens leaks by index into this array.
        /// </summary>
        ParticleSystem[] airs = new ParticleSystem[0];

        bool blowing;
        ParticleSystem fixingPuncture;
        SpriteRenderer currentPatch;
        /// <summary>
        /// Pressure gained per second of blowing; Start raises it to 0.25 at difficulty B and 0.5
        /// at C. Going from 0.2 to 0.8 takes 4 s at 0.15 and 1.2 s at 0.5.
        /// </summary>
        float blowSpeed = 0.15f;
        bool alreadyFixed;
        /// <summary>
        /// Pressure set by SetupPunctures; a burst puts the tyre back to it.
        /// </summary>
        float initPressure;
        /// <summary>
        /// Inflated sprite saved before the deflated swap; StartBlowing restores it.
        /// </summary>
        Sprite originalTyre;
        SpriteRenderer glow;

        /// <summary>
        /// Fires on every StopBlowing with the pressure at that moment, whatever its value; the
        /// empty default handler means invoking never needs a null check.
        /// </summary>
        public event System.Action<Tyre, float> OnTyrePressureOK = delegate (Tyre tyre, float pressure) {};
        /// <summary>
        /// Pressure before this frame's step, used to detect each upward crossing of a threshold
        /// exactly once.
        /// </summary>
        float lastPressure;

        void Start ()
        {
                if (TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C)
                        blowSpeed = 0.5f;
                else if (TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B)
                        blowSpeed = 0.25f;
        }

        void Update()
        {
                if (alreadyFixed)
                        return;

                if (!blowing)
                        return;

                if (allPatchesApplied) {
                        if (pressure < 1.25f) {
                                lastPressure = pressure;
                                pressure += Time.deltaTime * blowSpeed;
                                float _lim = TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 0.95f : 0.8f;
                                // If a single frame jumps over both thresholds, only the lower one
                                // fires because of the else.
                                if (lastPressure < _lim && pressure >= _lim) {
                                        // BroadcastMessage reaches this tyre's children, including
                                        // the air gun while it is parented here, whose
                                        // ShakeLancett shakes the lancett.
                                        BroadcastMessage("ShakeLancett", SendMessageOptions.DontRequireReceiver);
                                } else if (lastPressure <= 1.1f && pressure > 1.1f) {
                                        iTween.ShakeScale(tyreSprite.gameObject, iTween.Hash(	"time", 0.25f,
                                                                                                                                        "looptype", iTween.LoopType.pingPong,
                                                                                                                                        "x", 0.05f,
                                                                                                                                        "y", -0.05f));
                                }
                        } else {
                                alreadyFixed = false;
                                if (explosion != null)
                                        AudioSource.PlayClipAtPoint(explosion, Vector3.zero);

                                iTween.Stop(tyreSprite.gameObject);
                                // Blowing stays on, but the leaks reopened below keep pressure
                                // from rising until they are patched again.
                                pressure = initPressure;

                                List<int> thosePun = new List<int>();
                                foreach (Transform patchTrans in tyreSprite) {
                                        if (patchTrans.name.StartsWith("Patch for")) {
                                                // Fix names patches "Patch for [leak name]", and
                                                // stripping non-digits turns the leak name's digits
                                                // into an index into airs. Leak names must therefore
                                                // carry their index as their only digits, for
                                                // example a leak called "Air 2" maps to airs[2].
                                                thosePun.Add(int.Parse(Regex.Replace(patchTrans.name, "[^0-9]", string.Empty)));
                                                if (patchTrans.renderer)
                                                        patchTrans.renderer.sortingOrder = 6;
                                                // Each patch flies outward to 4.5 times its offset
                                                // from the centre and grows by 1.5, drawn at order 6
                                                // above the tyre.
                                                iTween.MoveBy(patchTrans.gameObject, iTween.Hash("time", 0.5f,
                                                                "amount", (patchTrans.position - tyreSprite.transform.position) * 4.5f,
                                                                "easetype", iTween.EaseType.easeOutSine,
                                                                "oncompletetarget", patchTrans.gameObject,
                                                                "oncomplete", "DieNow"
                                                ));
                                                iTween.ScaleBy(patchTrans.gameObject, iTween.Hash("time", 0.35f,
                                                                "amount", Vector3.one * 1.5f,
                                                                "easetype", iTween.EaseType.easeOutExpo
                                                ));
                                        }
                                }

                                foreach (int unpatched in thosePun) {
                                        // Each reopened leak is marked open, gets its collider
                                        // back so its button can be tapped, and restarts particles
                                        // and sound.
                                        punctures[airs[unpatched]] = false;
                                        airs [unpatched].collider2D.enabled = true;
                                        airs [unpatched].Play();
                                        airs [unpatched].audio.Play();
                                }
                        }
                }

                UpdateTyreScale();
        }

        public void ToggleBlowing ()
        {
                if (alreadyFixed)
                        return;
                if (blowing)
                        StopBlowing();
                else
                        StartBlowing();
        }

        public void StartBlowing ()
        {
                if (alreadyFixed)
                        return;
                if (originalTyre != null)
                        ((SpriteRenderer)tyreSprite.renderer).sprite = originalTyre;
                // Restarts effects only for open leaks, so the player sees where air escapes.
                if (punctures.ContainsValue(false)) {
                    foreach (KeyValuePair<ParticleSystem, bool> kvp in punctures) {
                        if (!kvp.Value) {
                            kvp.Key.Play();
                            kvp.Key.audio.Play();
                        }
                    }
                }
                blowing = true;
        }

        public void StopBlowing ()
        {
                if (alreadyFixed)
                        return;
                float _lim = TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 0.95f : 0.8f;
                // Shows the deflated sprite when blowing stops below the same limit that triggers
                // ShakeLancett.
                if (deflated != null && pressure < _lim)
                        ((SpriteRenderer)tyreSprite.renderer).sprite = deflated;
                // Stops the effects of every leak, open or closed.
                foreach (KeyValuePair<ParticleSystem, bool> kvp in punctures) {
                        kvp.Key.Stop();
                        kvp.Key.audio.Stop();
                }
                blowing = false;
                OnTyrePressureOK(this, pressure);
        }

        /// <summary>
        /// Starts a patch on a leak; it counts as applied only after the 0.15 s shrink tween calls
        /// _Fix, or when the next patch starts.
        /// </summary>
        public void Fix(ParticleSystem puncture)
        {
                if (alreadyFixed)
                        return;
                if (!blowing)
                        return;

                if (fixingPuncture != null)
                        _Fix();
                fixingPuncture = puncture;
                GameObject patchGo = new GameObject("Patch for [" + puncture.name + "]");
                currentPatch = patchGo.AddComponent<SpriteRenderer>();
                patchGo.AddComponent<SelfDestruct>().life = 0f;

                // The patch copies whatever sprite the patch tool shows now. Its sorting order 5
                // while shrinking drops to 3 in _Fix.
                currentPatch.sprite = ((SpriteRenderer)TyreRepairPatchTool.instance.renderer).sprite;
                currentPatch.sortingLayerName = "Scene";
                currentPatch.sortingOrder = 5;

                Transform patch = patchGo.transform;

                // Parenting under tyreSprite lets the burst code find patches among tyreSprite's
                // children by name.
                patch.parent = tyreSprite ?? puncture.transform.parent;
                patch.position = Utils.PositionNear(transform.position, puncture.transform.position, currentPatch.bounds.extents.x * 0.85f);
                patch.localScale = Vector3.one * 3f;
                patch.eulerAngles = Vector3.forward * Random.Range(0f, 360f);
                // The patch starts at three times its size with a random spin and shrinks to 0.75
                // before _Fix runs on this tyre.
                iTween.ScaleTo(patchGo, iTween.Hash(	"time", 0.15f,
                        "scale", Vector3.one * 0.75f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutSine,
                        "oncompletetarget", gameObject,
                        "oncomplete", "_Fix"
                ));
        }

        // Sent by the repair manager on the win: the won tyre takes no more blowing or stops.
        void MarkToDisable ()
        {
                alreadyFixed = true;
        }

        public void SetGlow(bool active)
        {
                if (glow != null)
                        glow.enabled = active;
        }

        public void SetupPunctures ()
        {
                // Only runs in a level whose name contains "tyre" in any case; elsewhere nothing
                // is set up and allPatchesApplied stays true.
                if (!Application.loadedLevelName.ToLower().Contains("tyre"))
                        return;
                if (deflated != null) {
                        originalTyre = ((SpriteRenderer)tyreSprite.renderer).sprite;
                        ((SpriteRenderer)tyreSprite.renderer).sprite = deflated;
                }
                try {
                        // Without a "Highlight" child, GetComponent is called on null and throws;
                        // the catch leaves glow null, which SetGlow tolerates.
                        glow = transform.FindChild("Highlight").GetComponent<SpriteRenderer>();
                } catch { }

                airs = GetComponentsInChildren<ParticleSystem>();
                if (airs.Length == 0)
                        return;

                List<int> _pun = new List<int>();
                // generate punctured points
                float[] _punInd = Utils.NRanomNumbersInRange(0, airs.Length, Random.Range(1, Mathf.Min(4, airs.Length + 1)));
                for (int i = 0; i < _punInd.Length; ++ i) {
                        int leak = Mathf.FloorToInt(_punInd[i]);
                        // A duplicate index steps to the next free one and wraps around: with 4
                        // systems, picks 3 and 3 become 3 and 0.
                        while (_pun.Contains(leak)) {
                                leak = (leak + 1) % airs.Length;
                        }
                        _pun.Add(leak);
                }

                // More leaks mean a flatter tyre: one leak gives at most 0.8/3 ≈ 0.27, three leaks
                // at most 0.16.
                pressure = Random.Range(0f, 0.8f) / ((float)_pun.Count + 2f);
                initPressure = pressure;
                UpdateTyreScale();

                bool ok;
                name += " (pierced " + _pun.Count + " times)";
                for (int i = 0; i < airs.Length; ++ i) {
                        ok = !_pun.Contains(i);
                        // Only open leaks keep a collider, so only they can be tapped to patch.
                        airs[i].collider2D.enabled = !ok;
                        punctures.Add(airs [i], ok);
                        // Pulls each leak toward the centre to match the shrunken sprite, by a
                        // factor of 0.2·pressure+0.8: 0.8 at pressure 0, 0.85 at 0.25.
                        airs [i].transform.position = Vector3.Lerp(transform.position, airs [i].transform.position, 0.2f * pressure + 0.8f);
                }
        }

        void _Fix ()
        {
                // A patch can reach here twice, from the next Fix and from its own tween end; the
                // second call returns because fixingPuncture was already cleared.
                if (fixingPuncture == null)
                        return;
                if (currentPatch) {
                        currentPatch.sortingOrder = 3;
                        currentPatch = null;
                }
                fixingPuncture.collider2D.enabled = false;
                punctures [fixingPuncture] = true;
                fixingPuncture.Stop();
                fixingPuncture.audio.Stop();
                fixingPuncture = null;

                if (patchPositioned != null)
                        AudioSource.PlayClipAtPoint(patchPositioned, Vector3.zero);
        }

        void UpdateTyreScale ()
        {
                if (tyreSprite == null)
                        return;
                // Vector3.Lerp clamps its factor, so scale is 0.8 when empty, 0.9 at 0.5, and
                // stays 1 above pressure 1.
                tyreSprite.localScale = Vector3.Lerp(Vector3.one * 0.8f, Vector3.one, pressure);
        }
}
