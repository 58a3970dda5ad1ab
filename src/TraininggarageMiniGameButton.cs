/*
 * A mini-game sign that drops into view, waits for a click, and then leaves while the chosen mini
 * game loads. Initialize places it high above and bounces its triangle down to the target height,
 * enabling the triangle's collider only when that tween completes. Click starts an async load
 * chosen from game, sends Hide with staggered delays to every Sign-tagged object, and sends
 * EntranceSync(false) to the Manager. FinishLoading flashes the triangle, waits for the signs plus
 * a scene-dependent pause, and then activates the loaded scene once it is ready.
 */
using System.Collections;
using UnityEngine;

public class TraininggarageMiniGameButton : MonoBehaviour
{
	static readonly Color blinkColor = new Color(0f, 1f, 0.3f, 1f);
	
	public GameObject triangle;
	public Transform shadow;
	
	public TrainingGarage.Game game = TrainingGarage.Game.None;
	
	public Sprite icon;
	public SpriteRenderer iconCanvas;
	
	public AudioClip drop;
	public AudioClip pull;
	
	private AsyncOperation levelLoad;
	
	private SpriteRenderer[] _triangle;
	
	private Transform t;
	
	private Vector3 cacheV3 = new Vector3();
	
	void Awake()
	{
		_triangle = triangle.GetComponentsInChildren<SpriteRenderer>();
		t =	transform;
		if(icon != null && iconCanvas != null)
		{
			iconCanvas.sprite = icon;
		}
	}
	
	public void Initialize(Vector3 targetPosition, TrainingGarage.Game targetGame, float delay=.0f)
	{
		game = targetGame;
		
		cacheV3 = t.position;
		cacheV3.x = targetPosition.x;
		// The button keeps its target x but starts at y 4. Only the triangle tweens down to
		// targetPosition.y.
		cacheV3.y = 4f;
		cacheV3.z = -0.05f;
		t.position = cacheV3;
		
		if(shadow != null)
		{
			cacheV3 = shadow.position;
			// The shadow starts at zero scale and grows over the same 1.5 s and delay as the
			// triangle's fall, so both settle together.
			cacheV3.y = -2.3f;
			shadow.position = cacheV3;
			shadow.localScale = Vector3.zero;
			
			iTween.ScaleTo(
				shadow.gameObject,
				iTween.Hash(
					"time", 1.5f,
					"delay", delay,
					"scale", Vector3.one,
					"easetype", iTween.EaseType.easeOutBounce
				)
			);
		}
		
		if(triangle != null)
		{
			if(drop != null)
			{
				AudioSource.PlayClipAtPoint(drop, Vector3.zero);
			}
			
			iTween.MoveTo(
				triangle,
				iTween.Hash(
					"time", 1.5f,
					"delay", delay,
					"y", targetPosition.y,
					"easetype", iTween.EaseType.easeOutBounce,
					"oncompletetarget", gameObject,
					"oncomplete", "ActivateInput"
				)
			);
		}
	}
	
	public void Hide(float delay)
	{
		if(triangle == null)
		{
			return;
		}
		
		// The collider is disabled at once, so a leaving sign cannot be clicked.
		triangle.collider2D.enabled = false;
		
		// The pull sound is timed to when the upward move begins.
		Invoke("PlayPull", delay);
		
		iTween.MoveTo(
			triangle,
			iTween.Hash(
				"time", 1f,
				"delay", delay,
				"y", 0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInQuad
			)
		);
		
		if(shadow != null)
		{
			iTween.ScaleTo(
				shadow.gameObject,
				iTween.Hash(
					"time", 1f,
					"scale", Vector3.zero,
					"easetype", iTween.EaseType.easeInQuad
				)
			);
		}
	}
	
	private void ActivateInput()
	{
		triangle.collider2D.enabled = true;
	}
	
	private void PlayPull()
	{
		if(pull != null)
		{
			AudioSource.PlayClipAtPoint(pull, Vector3.zero);
		}
	}
	
	void Click()
	{
		// If we are already getting ready to load one of the mini games
		if(Application.isLoadingLevel)
		{
			return;
		}
		
		// Use the selected game to determine where to go to!
		switch(game)
		{
		case TrainingGarage.Game.TyreRepair:
			levelLoad = Application.LoadLevelAsync("TrainingGarageTyreRepair");
			break;
		case TrainingGarage.Game.Repaint:
			levelLoad = Application.LoadLevelAsync("TrainingGarageRepaint");
			break;
		case TrainingGarage.Game.ChassisRepair:
			levelLoad = Application.LoadLevelAsync("TrainingGarageChassisRepair");
			break;
		case TrainingGarage.Game.VehicleManteinance:
		case TrainingGarage.Game.LightRepair:
		case TrainingGarage.Game.EngineRepair:
			// The three games share the zoom room scene, and the choice is recorded in
			// zoomRoomTarget.
			TrainingGarageRegistry.zoomRoomTarget = game;
			levelLoad = Application.LoadLevelAsync("TrainingGarageZoomRoom");
			break;
		// Any other value, None included, returns to car pick.
		default:
			levelLoad = Application.LoadLevelAsync("TrainingGarageCarPick");
			break;
		}
		
		// The scene is held back until FinishLoading allows it.
		levelLoad.allowSceneActivation = false;
		levelLoad.priority = 1;
		
		// Make all signs leave the scenery
		var signs = GameObject.FindGameObjectsWithTag("Sign");
		var delay = .0f;
		foreach(var sign in signs)
		{
			sign.SendMessage("Hide", delay, SendMessageOptions.DontRequireReceiver);
			// With three signs, the delays are 0, 0.25 and 0.5, and delay ends at 0.75, which
			// FinishLoading adds to its wait.
			delay += 0.25f;
		}
		
		// Manager back to start position
		var manager = GameObject.FindWithTag("Manager");
		if(manager != null)
		{
			manager.SendMessage("EntranceSync", false, SendMessageOptions.DontRequireReceiver);
		}
		
		StartCoroutine(FinishLoading(delay));
	}
	
	private IEnumerator FinishLoading(float delay)
	{
		iTween.ValueTo(
			gameObject,
			iTween.Hash(
				"time", 0.35f,
				"from", 0f,
				"to", 1f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "TintTriangle"
			)
		);
		
		// After fading we should give it some time so that signs can faint away without issues and so does the manager!
		var sceneDelay = 1.5f;
		
		// Special case
		if(Application.loadedLevelName.ToLower().Contains("chassis"))
		{
			sceneDelay = 4.5f; // time for the girl to fade the dress
		}
		else if(Application.loadedLevelName.ToLower().Contains("tyre"))
		{
			sceneDelay = 2.5f; // time for the tyre car to leave and come, and probably performance!
		}
		
		// For example, three signs in the chassis scene give 0.75 + 4.5 = 5.25 s before the
		// readiness check.
		yield return new WaitForSeconds(delay + sceneDelay);
		
		while(levelLoad.progress < 0.9f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		levelLoad.allowSceneActivation = true;
	}
	
	private void TintTriangle(float phase)
	{
		if(_triangle == null)
		{
			return;
		}
		
		// Phase below 0.5 blends from the base color toward blinkColor, so phase 0.25 is 25% of
		// the way there. From 0.5 on, it blends from blinkColor back, starting at an even mix and
		// ending on the base color at phase 1. Sprites named like "icon" use RGB (242, 67, 33) as
		// their base, and all others use white.
		foreach(var t in _triangle)
		{
			if(phase < 0.5f)
			{
				t.color = Color.Lerp
				(
					t.name.ToLower().Contains("icon") ?
						new Color(242 / 255f, 67f / 255f, 33f / 255f) : Color.white,
					blinkColor,
					Mathf.Lerp(0, 1, phase)
				);
			}
			else
			{
				t.color = Color.Lerp
				(
					blinkColor,
					t.name.ToLower().Contains("icon") ?
						new Color(242 / 255f, 67f / 255f, 33f / 255f) : Color.white,
					Mathf.Lerp(0, 1, phase)
				);
			}
		}
	}
}
