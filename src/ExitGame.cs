/*
 * Shows an exit button and decides where leaving the current scene goes, based on the loaded
 * scene's name and whether the master app is installed. Update sets the button's visibility each
 * frame and turns the Escape key into a press. MouseDown and MouseUp arm and fire that press, and
 * CloseButtonCallback opens the confirmation directly. Both open at most one confirmation PopUp,
 * whose OnConfirm is wired to Close. Close loads the car-pick or dashboard scene, or quits the
 * application.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour {
    public PopUp confirmBox;
    public MasterAppLinkButton maButton;
    public bool isActive = false;

    bool downState = false;
    /// <summary>
    /// Set only when the popup is opened through CloseButtonCallback; together with _confirmPopup
    /// it blocks a second popup.
    /// </summary>
    ExitConfirmPanel confirmPopup;

    private PopUp _confirmPopup;

    void Start()
    {
        if (maButton == null)
        {
            maButton = FindObjectOfType<MasterAppLinkButton>();
        }
    }

	void Update () {
        // Because && binds tighter than ||, the button shows when the master app is missing, when
        // the scene is a training garage other than car pick, or when the name lacks "dash". For
        // example, "ContainerDashboard" with the app installed is hidden.
        if (!LoginManager.instance.IsMasterAppInstalled() || (
            Application.loadedLevelName.ToLower().Contains("traininggarage") && !Application.loadedLevelName.ToLower().Contains("carpick") ||
            !Application.loadedLevelName.ToLower().Contains("dash"))) {
            transform.localScale = Vector3.one;
            isActive = true;
            // Clears a stale press once no finger touches the screen, so a later MouseUp without a
            // MouseDown does nothing.
            if (Input.touches.Length == 0) {
                downState = false;
            }
        } else {
            transform.localScale = Vector3.zero;
            isActive = false;
        }

        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (Application.loadedLevelName.ToLower().Contains("dashboard") || Application.loadedLevelName.ToLower().Contains("carpick")) {
                CloseButtonCallback();
            }
            else {
                // Arms the press first so MouseUp gets past its downState guard.
                downState = true;
                MouseUp();
            }
        }
	}

    void MouseDown() {
        // While a DorriBexCameraModule instance exists, presses are never armed.
        if (DorriBexCameraModule.instance != null)
            return;
        downState = true;
    }

    void MouseUp() {
        // Fires only after an armed press, and never during a level load.
        if(!downState || Application.isLoadingLevel)
            return;
        
        downState = false;
        if (confirmBox != null) {
            // Only one confirmation popup at a time; later presses are ignored while it is
            // referenced.
            if(_confirmPopup != null)
                return;

            _confirmPopup = Instantiate(confirmBox) as PopUp;
            _confirmPopup.OnConfirm += Close;
            // The message depends on the scene: training garage screens point to car pick, and
            // hotspot scenes use the player variant when the name contains "player".
            if (Application.loadedLevelName.ToLower().Contains("traininggarage") && !Application.loadedLevelName.ToLower().Contains("carpick")) {
                _confirmPopup.GetComponentInChildren<WrapTextMesh>().UpdateText(LocalizationService.GetString("popUpConfirmToCarPick"));
            } else if (Application.loadedLevelName.ToLower().Contains("hotspot")) {
                _confirmPopup.GetComponentInChildren<WrapTextMesh>().UpdateText(LocalizationService.GetString(Application.loadedLevelName.ToLower().Contains("player") ? "popupBack2ContainerAppPlayer" : "popupBack2ContainerApp"));
            }
        } else {
            Close();
        }
    }
    public void CloseButtonCallback()
    {
        if (confirmPopup != null || _confirmPopup != null) return;
        if (confirmBox != null && _confirmPopup == null) {
            _confirmPopup = Instantiate(confirmBox, Vector3.zero, Quaternion.identity) as PopUp;
            confirmPopup = _confirmPopup.GetComponent<ExitConfirmPanel>();
            _confirmPopup.OnConfirm += Close;
            if(Application.loadedLevelName.Contains("TrainingGarage"))
                _confirmPopup.transform.SetParent(Camera.main.transform, false);
        } else {
            Close();
        }
    }
    
    /// <summary>
    /// The isLoadingLevel guard keeps repeated confirms from starting a second load. In a hotspot
    /// scene, the MKBridge miniGame value decides between quitting and returning to
    /// ContainerDashboard.
    /// </summary>
    void Close(int choise = 0) {
        if (Application.isLoadingLevel) return;

        if (Application.loadedLevelName.ToLower().Contains("traininggarage") && !Application.loadedLevelName.ToLower().Contains("carpick")) {
            Application.LoadLevelAsync("TrainingGarageCarPick");
        }
        else if (Application.loadedLevelName.ToLower().Contains("hotspot")) {
            if (MKBridge.instance.miniGame == "hotspots") {
                Application.Quit();
            } else {
                Application.LoadLevelAsync("ContainerDashboard");
            }
        }
        else {
            Application.Quit();
        }
    }
}
