/*
 * Shows the training-garage level and the progress toward the next one. The fill material's
 * _Cutoff is set to 1 minus the registry's progress, so the cutoff falls as progress rises, and
 * the level number or its icon is refreshed. The smooth path zooms the widget in, tweens the
 * cutoff through UpdateFill, calls UpdateLevelNumber on completion and zooms back out. When
 * progress wraps into a new level, a particle effect plays once the level text changes. The
 * progress button opens a popup under the main camera.
 */
using UnityEngine;

public class TrainingGarageLevelUI : MonoBehaviour {

	public const float ANIMATION_TIME = 2.0f;

	public TextMesh levelNumber;
	public Renderer fill;
	public ParticleSystem levelFX;
	public SpriteRenderer icon;
	public Sprite[] icons;

	public TrainingGarageGameProgressUI progressPopUp;
	public ClickListener progressButton;

	Material mat;
	bool showFX = false;

	void Awake() {
		// Reading fill.material gives this renderer its own material instance, so cutoff changes
		// here do not reach other renderers.
		mat = fill.material;
	}

	void Start() {
		// When an icon is used the number is hidden, but UpdateLevelNumber still writes the text
		// because it compares the old and new values.
		if (icon != null)
			levelNumber.renderer.enabled = false;

		if (progressButton != null)
			progressButton.OnElementClicked += HandleClicks;

		UpdateExperienceUI();
	}

	public void UpdateExperienceUI() {
		UpdateExperienceUI(false);
	}

	public void UpdateExperienceUI(bool smooth) {
		// At level 10, or when smooth is false, the cutoff and the number are set at once without
		// animation.
		if (TrainingGarageRegistry.level < 10 && smooth) {
			iTween.MoveBy(gameObject, iTween.Hash("time", 0.5f, "x", -0.2f, "y", -0.2f, "easetype", iTween.EaseType.easeInOutSine));
			iTween.ScaleTo(gameObject, iTween.Hash("time", 0.5f, "scale", Vector3.one * 1.5f, "easetype", iTween.EaseType.easeInOutSine));

			float origin = mat.GetFloat("_Cutoff");
			float dest = 1.0f - TrainingGarageRegistry.currentLevelProgress;

			// If origin > dest, the cutoff only falls within the same level, for example 0.6 to
			// 0.4. Otherwise progress has wrapped past a level boundary.
			if (origin > dest) {
				iTween.ValueTo(gameObject, iTween.Hash("time", ANIMATION_TIME, "delay", 0.5f, "from", origin, "to", dest, "onupdate", "UpdateFill", "oncomplete", "UpdateLevelNumber"));
			} else {
				showFX = true;
				// The first half drains the cutoff to 0 and then fires UpdateLevelNumber. The
				// second tween starts 0.02 s after the first ends, at 0.5 + 1.0 + 0.02 = 1.52 s,
				// then jumps to 1 and falls to the new value.
				iTween.ValueTo(gameObject, iTween.Hash("time", ANIMATION_TIME/2.0f, "delay", 0.5f, "from", origin, "to", 0.0f, "onupdate", "UpdateFill", "oncomplete", "UpdateLevelNumber"));
				iTween.ValueTo(gameObject, iTween.Hash("time", ANIMATION_TIME/2.0f, "delay", 0.5f + ANIMATION_TIME/2.0f+0.02f, "from", 1.0f, "to", dest, "onupdate", "UpdateFill"));
			}

			// Starts once the fill tweens finish, at 0.5 + 2.0 = 2.5 s, and undoes the earlier
			// move and scale.
			iTween.MoveBy(gameObject, iTween.Hash("time", 0.5f, "delay", 0.5f + ANIMATION_TIME, "x", 0.2f, "y", 0.2f, "easetype", iTween.EaseType.easeInOutSine));
			iTween.ScaleTo(gameObject, iTween.Hash("time", 0.5f, "delay", 0.5f + ANIMATION_TIME, "scale", Vector3.one, "easetype", iTween.EaseType.easeInOutSine));
		} else {
			mat.SetFloat("_Cutoff", 1.0f - TrainingGarageRegistry.currentLevelProgress);
			UpdateLevelNumber();
		}
	}

	void UpdateFill(float fill) {
		mat.SetFloat("_Cutoff", fill);
	}

	void UpdateLevelNumber() {
		string oldLvl = levelNumber.text;
		levelNumber.text = TrainingGarageRegistry.level.ToString();
		if (icon != null)
			icon.sprite = icons[TrainingGarageRegistry.level-1];

		// The effect plays only when the wrap path set showFX and the text really changed.
		// Clearing showFX stops it from playing again on later updates.
		if (showFX && oldLvl != levelNumber.text && levelFX != null) {
			showFX = false;
			GameObject.Instantiate(levelFX, transform.position, Quaternion.identity);
		}
	}

	void HandleClicks (ClickListener sender) {
		// No popup opens while any LevelUpUI exists in the scene.
		if (progressPopUp != null && FindObjectOfType<LevelUpUI>() == null) {
			var newPop = Instantiate(progressPopUp, (Vector2)Camera.main.transform.position, Quaternion.identity) as TrainingGarageGameProgressUI;
			newPop.transform.SetParent(Camera.main.transform);
			newPop.transform.localScale = Vector3.one;
			// Places the popup in front of the camera along its local forward axis, by the size of
			// the camera's z scale plus 10.
			newPop.transform.localPosition = Vector3.forward * (Mathf.Abs(Camera.main.transform.localScale.z) + 10f);
		}
	}
}
