/*
 * Applies layerName and orderInLayer to the renderer once in Awake, logging any exception the
 * assignment throws. It then removes itself whether or not a renderer was found. It runs in edit
 * mode as well.
 */
using UnityEngine;


[ExecuteInEditMode]
public class SetSortingLayerAndOrder : MonoBehaviour 
{
    public int orderInLayer = 0;
    public string layerName = "Default";

	void Awake()
    {
        if (renderer != null)
        {
            try
            {
                renderer.sortingLayerName = layerName;
                renderer.sortingOrder = orderInLayer;
            }
            catch (System.Exception e)
            {
                KeychainWrapper.Log("[SetSortingLayerAndOrder] Exception = " + e.Message);
            }
        }

        DestroyImmediate(this);
    }
}
