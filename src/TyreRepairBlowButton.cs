/*
 * Toggles inflation: a release after a press on this button sends ToggleBlowing upward from the
 * air gun, reaching the tyre it hangs on. The press is forgotten once no touch remains.
 */
using UnityEngine;

public class TyreRepairBlowButton : MonoBehaviour
{
        public AirGun airGun;
        bool downState;
        RaycastHit2D hit;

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

                if (airGun != null)
                        airGun.SendMessageUpwards ("ToggleBlowing", SendMessageOptions.DontRequireReceiver);
        }
}
