/*
 * Switches a fixed set of popups by array index: 0 back to container, 1 edit, 2 title entry, 3
 * bucket edit, 4 share, 5 editor rules, 6 bucket removal. Each Show method first hides them all,
 * so one of them at a time is active. Escape opens popup 0 unless it is already open. The
 * bucket-edit methods fill the popup's name field and colour toggles from the editor's selected
 * bucket and check them.
 */
using UnityEngine;

public class MBBPopupMgr : MonoBehaviour {

	public static MBBPopupMgr instance = null;

	public GameObject[] popups;
	
	public TweenPosition bucketEditButtonsTP;
	public UIButton editConfirmButton;
	public UIInput inputBucketName;
	public UILabel bucketNameWarning;
	public GameObject bucketColorToggleGO
	{
		// Returns the first colour toggle that is on, or null if none is. The setter discards the
		// value it is given.
		get
		{
			GameObject go = null;
			
			foreach(UIToggle uit in bucketColorUIToggles)
			{
				if(uit.value)
				{
					go = uit.gameObject;
					break;
				}
			}
			
			return go;
		}
		set
		{
		}
	}
	/// <summary>
	/// Filled the first time ShowBucketEdit runs. The methods that loop over it need that call to
	/// have happened first, because a null array makes foreach throw.
	/// </summary>
	private UIToggle[] bucketColorUIToggles;
	
	private UILabel b2cLabel;
	
	public TweenPosition titleInsertButtonsTP;
	
	void Awake()
	{
		instance = this;
		// Popup 0 is made active first because GetComponentInChildren skips inactive objects. The
		// label gets a key chosen by scene, is localized, and then every popup is hidden.
		ShowB2C();
		
		b2cLabel = popups[0].GetComponentInChildren<UILabel>();
		if(Application.loadedLevelName == "BucketEditor") b2cLabel.text = "popupBack2ContainerApp";
		else b2cLabel.text = "popupBack2ContainerAppPlayer";
		
		b2cLabel.text = LocalizationService.GetString(b2cLabel.text, false);
		
		HideAll();
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(!popups[0].activeSelf)
				ShowB2C();
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public void HideAll()
	{
		foreach(GameObject popup in popups)
		{
			popup.SetActive(false);
		}
	}
	
	public void ShowB2C()
	{
		HideAll();
		popups[0].SetActive(true);
	}
	
	public void ShowEdit()
	{
		HideAll();
		if(BucketEditorCtrl.instance.CheckMinimumBuckets())
		{
			popups[1].SetActive(true);
		}
		else
		{
            ShowEditorRules();
		}
	}
	
	public void ShowTitleInsertion()
	{
		HideAll();
		popups[2].SetActive(true);
		popups[2].GetComponentInChildren<UIInput>().isSelected = true;
		// Resetting first makes the buttons animate in from their start every time the popup
		// opens.
		titleInsertButtonsTP.ResetToBeginning();
		titleInsertButtonsTP.PlayForward();
	}
	
	public void ShowShare()
	{
		HideAll();
		popups[4].SetActive(true);
	}
	
	public void ShowEditorRules()
	{
		HideAll();
		popups[5].SetActive(true);
	}
	
	public void ShowBucketEdit()
	{
		HideAll();
		popups[3].SetActive(true);
		
		if(bucketColorUIToggles == null)
		{
			// Gathered after popups[3] is activated, so its toggles are found.
			bucketColorUIToggles = popups[3].GetComponentsInChildren<UIToggle>();
		}
		
		ReconfigEditPopup();
		
		popups[3].GetComponentInChildren<UIInput>().isSelected = true;
		
		bucketEditButtonsTP.ResetToBeginning();
		bucketEditButtonsTP.PlayForward();
	}
	
	public void ReconfigEditPopup()
	{
		ResetEditPopup();
		Bucket b = BucketEditorCtrl.instance.selectedBucket;
		foreach(UIToggle t in bucketColorUIToggles)
		{
			t.GetComponent<UIButton>().isEnabled = true;
			
			// The name is filled in only when the selected bucket's own colour toggle is found. A
			// colour held by another finished bucket is disabled. With A red and B blue, editing A
			// checks red and disables blue.
			if(b.HasBeenSet())
			{
				if(t.gameObject.GetInstanceID() == b.colorToggle.GetInstanceID())
				{
					inputBucketName.value = b.bucketName;
					t.value = true;
				}
				else
				{
					t.value = false;
				}
			}
			
			foreach(Bucket bb in BucketEditorCtrl.instance.buckets)
			{
				if(bb != b)
				{
					if(bb.HasBeenSet())
					{
						if(t.gameObject.GetInstanceID() == bb.colorToggle.GetInstanceID())
						{
							t.GetComponent<UIButton>().isEnabled = false;
							break;
						}
					}
				}
			}
		}
	}
	
	public void ResetEditPopup()
	{
		bucketNameWarning.alpha = 0;
		
		inputBucketName.value = string.Empty;
		foreach(UIToggle t in bucketColorUIToggles)
		{
			// Lets every toggle be off, so the popup opens with no colour chosen.
			t.optionCanBeNone = true;
			t.value = false;
		}
		
		editConfirmButton.isEnabled = false;
	}
	
	public void CheckBucketInput()
	{
		bool hasName = false;
		bool hasColor = false;
		
		if(!string.IsNullOrEmpty(inputBucketName.value))
		{
			hasName = true;
		}
		
		foreach(UIToggle t in bucketColorUIToggles)
		{
			hasColor = t.value;
			if(hasColor) break;
		}
		
		// Confirm needs both a non-empty name and a chosen colour.
		editConfirmButton.isEnabled = hasName && hasColor;
	}
	
	public void ShowBucketRemoveConfirmation()
	{
		HideAll();
		popups[6].SetActive(true);
	}
	
	public void ShowEditWarning()
	{
		bucketNameWarning.alpha = 1;
	}
}
