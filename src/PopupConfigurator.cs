/*
 * Keeps popup settings and, once Start has found the "_Popup" object's Popup, forwards Callback to
 * its Show.
 */
using UnityEngine;

public class PopupConfigurator : MonoBehaviour {
    public string popupText = string.Empty;
    public bool hasMultipleChoices;

    public MonoBehaviour[] callbackClasses;
    public string[] callbackNames;
    public string[] buttonSpriteNames;
    public string[] buttonsLabels;

    private Popup popup;

    void Start () {
        popup = GameObject.Find("_Popup").GetComponent<Popup>();
    }

    public void Callback() {
        popup.Show();
    }
}
