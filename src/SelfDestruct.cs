/*
 * Destroys its GameObject life seconds after Start, using a coroutine that waits for two halves of
 * that time. With raise set, it also moves the object up 5 units over the whole life and fades the
 * renderer's material alpha from 1 to 0 over the second half.
 */
using UnityEngine;


public class SelfDestruct : MonoBehaviour 
{
    [Range(0, 30)]
    public float life = 1.0f;
    public bool raise = false;

	void Start() 
    {
        // A life of zero starts no coroutine, so the object stays until DieNow is called.
        if(life > 0)
            StartCoroutine(Die());
	}

    public void DieNow()
    {
        Destroy(gameObject);
    }

    System.Collections.IEnumerator Die()
    {
        if (raise)
            iTween.MoveBy(  this.gameObject,
                            iTween.Hash("time", life,
                                        "y", 5f,
                                        "easetype", iTween.EaseType.easeOutExpo));

        yield return new WaitForSeconds(life * 0.5f);

        // The fade is started at the halfway point, so it runs for exactly the second half of
        // life.
        if (raise)
            iTween.ValueTo(gameObject, iTween.Hash("time", life * 0.5f,
                                                   "from", 1.0f,
                                                   "to", 0.0f,

                                                   "onupdate", "SetAlpha"
                                                    ));

        yield return new WaitForSeconds(life * 0.5f);

        DieNow();

    }

    void SetAlpha(float alpha)
    {
        // Color is a struct, so it is copied, its alpha is changed, and it is written back to the
        // material.
        Color temp = renderer.material.color;
        temp.a = alpha;
        renderer.material.color = temp;
    }
}
