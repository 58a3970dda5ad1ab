/*
 * Each frame with a touch, casts a 3D ray from the main camera through the first touch, collects
 * every hit on layerMask, and stops its scan at the first object tagged Finish.
 */
using UnityEngine;

public class MBHGallery : MonoBehaviour {

    public LayerMask layerMask;

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            RaycastHit[] aux = Physics.RaycastAll(
                Camera.main.ScreenPointToRay(Input.touches[0].position)
                , float.PositiveInfinity
                , layerMask
            );

            if (aux.Length > 0)
            {
                foreach (RaycastHit h in aux)
                {
                    if (h.collider.gameObject.tag == "Finish")
                    {
                        // game selected
                        break;
                    }
                }
            }
        }
    }
}
