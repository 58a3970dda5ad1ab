/*
 * Hides a tip label on Awake, and on Start or ShakeTipMessage shakes its scale after a 0.5 s
 * delay, showing the label at 0.49 s, just before the shake begins.
 */
using UnityEngine;
using System.Collections;

public class MBTipMessage : MonoBehaviour
{
    UILabel lbl;

    void Awake()
    {
        lbl = GetComponent<UILabel>();
        lbl.enabled = false;
    }

    void Start()
    {
        if(lbl != null)
        {
            StartCoroutine(ShakeTipMsg());
        }
    }

    public void ShakeTipMessage()
    {
        StartCoroutine(ShakeTipMsg());
    }

    IEnumerator ShakeTipMsg()
    {
        float delay = 0.5f;
        float time = 0.25f;

        iTween.ShakeScale(gameObject, iTween.Hash(
            "delay", delay,
            "time", time,
            "amount", new Vector3(1.05f, 0.55f, 0.0f)));

        yield return new WaitForSeconds(delay - 0.01f);
        lbl.enabled = true;
    }
}
