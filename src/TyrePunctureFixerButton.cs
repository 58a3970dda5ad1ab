/*
 * Turns a press and release on a leak into a Fix call carrying this particle system, sent to the
 * parent tyre. A release counts only after a press here, and the press is forgotten once no touch
 * remains.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TyrePunctureFixerButton : MonoBehaviour
{
        bool downState;

        ParticleSystem ps;

        void Awake ()
        {
                ps = GetComponent<ParticleSystem>();
        }

        void Update ()
        {
                if (Input.touches.Length == 0) {
                        downState = false;
                }
        }

        void MouseDown()
        {
                downState = true;
        }

        void MouseUp()
        {
                if (!downState)
                        return;

                downState = false;

                transform.parent.SendMessage("Fix", ps, SendMessageOptions.DontRequireReceiver);
        }
}
