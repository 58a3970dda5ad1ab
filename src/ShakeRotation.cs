/*
 * Starts a looping, linear iTween rotation shake about z of amount degrees per period seconds,
 * then removes this component. The tween stays on the GameObject.
 */
using UnityEngine;


public class ShakeRotation : MonoBehaviour 
{
    [Range(0.1f, 10f)]
    public float period = 0.5f;

    [Range(0, 360f)]
    public float amount = 10f;

    void Start()
    {
        iTween.ShakeRotation(this.gameObject, iTween.Hash("time", period, "z", amount, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
        Destroy(this);
    }
}
