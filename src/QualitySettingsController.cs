/*
 * Sets the quality level once at start from the screen height: level 0 below 480 pixels, level 1
 * below 720, otherwise level 2. For example, a height of 600 gives level 1.
 */
using UnityEngine;


public class QualitySettingsController : MonoBehaviour 
{
    const int MID_RES_H = 480;
    const int HI_RES_H = 720;

    void Start()
    {
        int height = Screen.height;

        if (height < MID_RES_H)
            QualitySettings.SetQualityLevel(0, true); // LOW
        else if (height < HI_RES_H)
            QualitySettings.SetQualityLevel(1, true); // MEDIUM
        else
            QualitySettings.SetQualityLevel(2, true); // HIGH
    }
}
