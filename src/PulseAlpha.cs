/*
 * Makes a sprite's alpha pulse from 1 to 0 and back, forever, using an iTween ping-pong value
 * tween. iTween calls UpdateAlpha by name with each step's value. If there is no SpriteRenderer,
 * the component removes itself in Awake.
 */
using UnityEngine;


public class PulseAlpha : MonoBehaviour 
{
    SpriteRenderer sprite;
    Color cacheC = Color.white;

    /// <summary>
    /// This is the length of one leg of the ping-pong, so a full 1 to 0 to 1 cycle lasts twice this
    /// value.
    /// </summary>
    public float pulsePeriod = 0.5f;

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        if (sprite == null)
            DestroyImmediate(this);
    }

    void Start()
    {
        iTween.ValueTo(gameObject, iTween.Hash( "time", pulsePeriod,
                                                "from", 1.0f,
                                                "to",   0.0f,
                                                "easetype", iTween.EaseType.easeInOutSine,
                                                "looptype", iTween.LoopType.pingPong,

                                                "onupdate", "UpdateAlpha" ));
    }

    void UpdateAlpha(float alpha)
    {
        // Color is a struct, so it is read, only its alpha is changed, and it is written back.
        cacheC = sprite.color;
        cacheC.a = alpha;
        sprite.color = cacheC;
    }
}
