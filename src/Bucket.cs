using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// A slot that can show a blank placeholder, an "add" button or a real bucket holding image
/// textures together with their tags. The contents and tags lists stay aligned by index.
/// </summary>
public class Bucket : MonoBehaviour {

	public enum BucketState {Blank, Add, Virgin, Empty, Filled}
	public BucketState _bucketState;

	public GameObject contentPrefab;
	public GameObject blankBucket;
	public GameObject addBucket;
	public GameObject theBucket;
	public UIToggle bucketToggle;
	public UISprite bucketChecked;
	public UIButton removeBtn;
	public UISprite bucketUnchecked;

	public GameObject colorToggle; /* instance */
	public List<Texture2D>	bucketContents; // composed by Textures 2D which are the Mosaic contents
	public List<string> bucketContentsTags;

	string _bucketName;
	public UILabel bucketNameLabel;
	 // We enclose the object name inside the bucket label, so to save memory. Property bucketName sets the variable and the label
	public string bucketName {
		set {	// Set preserves the player selection since we might need this function solely for changing the label in some cases
			bucketNameLabel.text = _bucketName = value;
		}
		get {
			// Always returns a non-null string, even when no name has been set.
			return !string.IsNullOrEmpty(_bucketName) ? _bucketName : string.Empty;
		}
	}
	
	// We save color in bucket so to retain the 'same' appearance upon entering BucketEditor again to change settings (color, name etc.)
	Color bucketDefaultColor;
	public Color color = Color.grey;

	public BucketState bucketState {
		set {
			ChangeState(value);
		}
		get {
			return _bucketState;
		}
	}

	void Awake()
	{
		bucketContents = new List<Texture2D>();
		bucketContentsTags = new List<string>();
		// Keeps the toggle group from ending up with no bucket selected.
		bucketToggle.optionCanBeNone = false;
		// Remembers the colour from the prefab so Reset can restore it.
		bucketDefaultColor = bucketChecked.color;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void SetAsCurrent()
	{
		BucketEditorCtrl.instance.selectedBucket = this;
	}
	
	public void SelectToggle()
	{
		if(bucketToggle.value)
		{
			bucketToggle.optionCanBeNone = false; // one bucket per time may be the current, therefore null won't be allowed
			SetAsCurrent();
		}
	}

	// each state keeps bucket UI in particular status
	public void ChangeState(BucketState state)
	{
		_bucketState = state;
		
		// Each state hides the other visuals first and then activates only its own object. Virgin,
		// Empty and Filled all share theBucket.
		if (state != BucketState.Blank)
			blankBucket.SetActive(false);
		
		if (state != BucketState.Add)
			addBucket.SetActive(false);
		
		if (state != BucketState.Virgin && state != BucketState.Empty && state != BucketState.Filled)
			theBucket.SetActive(false);
		
		switch(_bucketState)
		{
		case BucketState.Blank:
			blankBucket.SetActive(true);
			break;
		case BucketState.Add:
			addBucket.SetActive(true);
			break;
		case BucketState.Virgin:
			theBucket.SetActive(true);
			break;
		case BucketState.Empty:
			theBucket.SetActive(true);
			bucketChecked.spriteName = "icon_bucket_persp";
			bucketUnchecked.spriteName = "icon_bucket_persp";
			break;
		case BucketState.Filled:
			theBucket.SetActive(true);
			bucketChecked.spriteName = "icon_bucketOn_full";
			bucketUnchecked.spriteName = "icon_bucketOn_full";
			break;
		default:
			break;
		}
	}

	public void SetName(string bucketName)
	{
		this.bucketName = bucketName;
	}
	
	// set color changes both toggles' colors
	public void SetColor(Color color)
	{
		this.color = color;
		bucketChecked.color = color;
		bucketUnchecked.color = color;
	}
	
	// overload for caching the colorToggle
	public void SetColor(GameObject colToggle)
	{
		colorToggle = colToggle;
		SetColor(colorToggle.GetComponent<UISprite>().color);
	}
	
	public bool HasBeenSet()
	{
		return _bucketState == BucketState.Empty || _bucketState == BucketState.Filled;
	}

	public bool HasBeenFilled() {
		return _bucketState == BucketState.Filled;
	}
	
	public bool IsStillASlot()
	{
		return _bucketState == BucketState.Blank || _bucketState == BucketState.Add;
	}
	
	// add new/edit bucket btn mgmt
	public void AddNewBucket()
	{
		SetAsCurrent();
		MBBPopupMgr.instance.ShowBucketEdit();
	}

	// edit
	public void Edit() {
		MBBPopupMgr.instance.ShowBucketEdit();
	}
	
	// remove
	public void Remove()
	{
		MBBPopupMgr.instance.ShowBucketRemoveConfirmation();
	}
	
	// Adds texture to object
	public void AddContent(GameObject content, string typeTag, bool dragging)
	{
		float contentShowTime = 0;
		// When content is dropped by dragging, it is only recorded. Otherwise a temporary copy
		// flies into the bucket, fades out and is removed.
		if (!dragging) { // if dragged we simply insert the content, otherwise we animate its insertion
			GameObject contentGO = Instantiate(content, Vector3.zero, Quaternion.identity) as GameObject;
			contentGO.transform.parent = transform;
			contentGO.transform.localScale = Vector3.one;
			contentGO.transform.position = new Vector3(transform.position.x, 1.5f, 0);

			contentGO.AddComponent<UIPanel>().depth = 100000051;

			float contentAnimationTime = 1.5f;
			float contentVanishTime = contentAnimationTime / 5f;
			// With an animation time of 1.5 s, the fade and shrink start after 0.3 s and last 0.5
			// s, which ends just before the 0.85 s destroy delay.
			float contentShrinkTime = contentAnimationTime / 3f;

			TweenAlpha contentAlphaTween = contentGO.AddComponent<TweenAlpha>();
			contentAlphaTween.from = 1;
			contentAlphaTween.to = 0;
			contentAlphaTween.delay = contentVanishTime;
			contentAlphaTween.duration = contentShrinkTime;
			contentAlphaTween.style = UITweener.Style.Once;

			contentGO.GetComponentInChildren<UISprite>().enabled = false;
			
			iTween.MoveTo(contentGO, iTween.Hash("position", transform.position, 
			                                     "time", contentAnimationTime, 
			                                     "easetype", iTween.EaseType.easeOutExpo));
			
			iTween.ScaleTo(contentGO, iTween.Hash("scale", Vector3.zero, 
			                                      "time", contentShrinkTime, 
			                                      "delay", contentVanishTime, 
			                                      "oncomplete", "DestroyFakeContent", 
			                                      "oncompleteparams", contentGO));

			contentAlphaTween.PlayForward();
			StartCoroutine("DestroyFakeContent", contentGO);

			// The sprite switches to "full" after the insertion animation has played, or after 0.5
			// s for dragged content.
			contentShowTime = 0.85f;
		} else {
			contentShowTime = 0.5f;
		}

		// The content must have a UITexture whose mainTexture is a Texture2D. The tag is added at
		// the same index as the texture.
		bucketContents.Add(content.GetComponent<UITexture>().mainTexture as Texture2D);
		bucketContentsTags.Add(typeTag);

		StartCoroutine(WaitAndCheckFillSprite(contentShowTime));
	}
	
	IEnumerator DestroyFakeContent(GameObject fakeContentGO)
	{
		yield return new WaitForSeconds(0.85f);
		Destroy(fakeContentGO);
	}

	IEnumerator WaitAndCheckFillSprite(float delay) {
		yield return new WaitForSeconds(delay);

		if (_bucketState != BucketState.Filled)
        { 
            ChangeState(BucketState.Filled);
        }
        
	}
	
	// Removes texture from object
	public void RemoveContent(int cId)
	{
		for (int cIndex = 0; cIndex < bucketContents.Count; cIndex++)
		{
			// Content is matched by the instance ID of its texture, and only the first match is
			// removed. When the last item leaves, the bucket goes back to Empty.
			if (bucketContents[cIndex].GetInstanceID() == cId)
			{
				bucketContents.RemoveAt(cIndex);
				bucketContentsTags.RemoveAt(cIndex);
				if (bucketContents.Count == 0)
					ChangeState(BucketState.Empty);
				MBBImagesScrollviewCtrl.instance.ReleaseContents(new int[]{cId});
                break;
			}
		}
	}
	
	// Resets the bucket to blank
	public void Reset()
	{
		ChangeState(BucketState.Blank);

		// The scroll view gets back the IDs of all contents before the lists are cleared.
		int[] contents = new int[bucketContents.Count];
		for (int i=0;i<bucketContents.Count;i++)
			contents[i] = bucketContents[i].GetInstanceID();
		MBBImagesScrollviewCtrl.instance.ReleaseContents(contents);

		bucketContents.Clear();
		bucketContentsTags.Clear();
		bucketName = string.Empty;
		
		bucketChecked.color = bucketDefaultColor;
		bucketUnchecked.color = bucketDefaultColor;
	}
	
	public void Move(Vector3 newPos)
	{
		iTween.MoveTo
		(
			gameObject, 
			iTween.Hash
			(
				"position", newPos, 
				"time", 0.5f, 
				"easetype", 
				iTween.EaseType.easeInOutQuad, 
				"oncomplete", 
				"RemovePanelDepth"
			)
		);
	}
}
