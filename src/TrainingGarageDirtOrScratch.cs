/*
 * Tracks one dirt spot or scratch on the car body and wears it down as the player uses a tool on
 * it. SnapTool attaches a tool and sets the static tool shared by every instance. For dirt,
 * MouseDown starts the sponge audio and a drag state, and Update then calls Clean while the finger
 * moves. For a scratch, each MouseDown strikes once. Both paths lower fill, which fades the sprite
 * and raises OnProblemSolved when fill crosses zero. SendToNextActive sends the tool back and
 * destroys the spot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrainingGarageDirtOrScratch : MonoBehaviour {

	/// <summary>
	/// Fill removed per hammer hit, halved once cFixes reaches MINI_GAMES_DIFFICULTY_C; for
	/// example, 0.15 per hit clears the scratch on the 7th hit (6 × 0.15 = 0.9), and 0.075 clears
	/// it on the 14th. The same value is reused as the audio fade time in seconds.
	/// </summary>
	private const float HAMMER_STRENGTH = 0.15f;
	/// <summary>
	/// Fill removed per second of moving contact, so about one second of scrubbing clears a spot,
	/// or two at the harder level.
	/// </summary>
	private const float SPRINKLE_STRENGTH = 1f;

	//-- editable fields ------------------------

	public TrainingGarage.ChassisProblemType type;

	public ParticleSystem sparks;

	public SpriteRenderer highlight;

	public AudioClip hammerHit;
	public AudioClip hammerAttach;

	//-- *editable fields -----------------------

	private float _fill = 1f;
	public float fill {
		get { return _fill; }
		set {
			// The new value is stored inside the RangeMapper call, and alpha is derived from it;
			// any alpha at or below a quarter snaps to zero, so the spot vanishes outright instead
			// of lingering faint.
			color.a = Utils.RangeMapper(_fill = value, 1f, 0f, 1f, 0.25f);
			if(color.a <= (1f/4f))
				color.a = 0f;
			// sprite is only set in Start, so before then fill is stored without touching the
			// colour.
			if(sprite != null)
				sprite.color = color;
		}
	}
	
	/// <summary>
	/// A default empty handler lets the event be raised without a null check.
	/// </summary>
	public event System.Action<TrainingGarageDirtOrScratch> OnProblemSolved = (TrainingGarageDirtOrScratch me) => {return;};
	
	/// <summary>
	/// Static, so the last tool snapped onto any spot decides what every spot accepts.
	/// </summary>
	public static TrainingGarage.ChassisRepairTool tool = TrainingGarage.ChassisRepairTool.None;
	
	bool downState = false;
	Color color = Color.white;
	bool activeObject = false;
	SpriteRenderer sprite;
	int originalLayer;

	void Start () {
		if (type == TrainingGarage.ChassisProblemType.Dirt) {
			((CircleCollider2D)transform.collider2D).radius = 1f;
			
			
			try {
				List<int> tmpColors = new List<int>() {0,1,2,3,4,5,6};
				tmpColors.Remove(TrainingGarageRegistry.activeCarPrefab.symerexColor);
				// The car's own colour index is removed from 0..6 before the rest are shuffled, so
				// the dirt never takes the car's colour. Any exception in this block is swallowed,
				// and the spot keeps whatever colour was already set.
				tmpColors.Sort((int a, int b) => {return UnityEngine.Random.Range(-1, 2);});
				(renderer as SpriteRenderer).color = color = TrainingGarageRegistry.repaintColors[tmpColors[0]];

				highlight.transform.parent.GetComponent<Animator>().Play("sponge_swipe_tutorial");
			} catch {}
		}

		// Saved so Deactivate can restore it after SnapTool moves the spot to InputControls.
		originalLayer = gameObject.layer;
		sprite = GetComponent<SpriteRenderer>();
	}

	void Update () {

		if(Input.touches.Length == 0) {
			// The tween is named so that MouseDown can cancel it on the next press; on completion
			// ResetAudio stops the clip.
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "FadeOutAudio",
				"time", HAMMER_STRENGTH,
				"from", audio.volume,
				"to", 0f,
				"onupdate", "AudioVolume",
				"oncomplete", "ResetAudio"
			));
			BroadcastMessage("SetStateSprite", false, SendMessageOptions.DontRequireReceiver);
			downState = false;
		}

		if(!downState || fill <= 0f || type == TrainingGarage.ChassisProblemType.Scratch || tool != TrainingGarage.ChassisRepairTool.Sprinkle)
			return;

		// Only movement above 0.1 since the last frame scrubs, so a finger held still cleans
		// nothing.
		float f = Mathf.Abs(Input.touches[0].deltaPosition.magnitude);
		
		if(f > 0.1f) {
			Clean();
		}
	}
	
	public void Clean() {
		if(fill <= 0f) return;
		// At 60 fps each moving frame removes about 0.0167, so about 60 frames clear a spot.
		fill -= Time.deltaTime * SPRINKLE_STRENGTH * (TrainingGarageRegistry.cFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 0.5f : 1f);
		if(fill <= 0f)
			OnProblemSolved(this);
	}
	
	public void SnapTool(TrainingGarageChassisRepairTool tool) {
		BroadcastMessage("SetStateSprite", false, SendMessageOptions.DontRequireReceiver);
		tool.transform.parent = transform;
		// The parameter hides the static field, so the field is named through the class.
		TrainingGarageDirtOrScratch.tool = tool.toolType;
		iTween.MoveTo(tool.gameObject, iTween.Hash("time", 0.5f, "position", Vector3.zero, "islocal", true));
		Invoke("PlayAttachSound", 0.15f);
		tool.animator.Play(TrainingGarageDirtOrScratch.tool == TrainingGarage.ChassisRepairTool.Hammer ? "hammer_hit" : "sponge_swipe_tutorial");
		tool.collider2D.enabled = false;
		activeObject = true;
		((CircleCollider2D)transform.collider2D).radius = 0.5f;
		gameObject.layer = LayerMask.NameToLayer("InputControls");
	}
	
	public void PlayAttachSound() {
		if(hammerAttach != null && tool == TrainingGarage.ChassisRepairTool.Hammer)
			AudioSource.PlayClipAtPoint(hammerAttach, Vector3.zero);
	}
	
	public void SendToNextActive() {
		if(!activeObject) return;
		
		TrainingGarageChassisRepairTool helper = this.GetComponentInChildren<TrainingGarageChassisRepairTool>();
		helper.BackToDock();
		
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "FadeOutAudio",
			"time", HAMMER_STRENGTH,
			"from", audio.volume,
			"to", 0f,
			"onupdate", "AudioVolume"
		));
		
		// The layer is reset and the collider removed at once so no further taps land; destruction
		// waits 0.15 s, the same length as the audio fade.
		gameObject.layer = 0;
		Destroy(collider2D);
		Destroy(gameObject, 0.15f);
	}
	
	void MouseDown() {
		if(type == TrainingGarage.ChassisProblemType.Dirt && tool == TrainingGarage.ChassisRepairTool.Sprinkle && fill > 0f) {
			try {
				iTween.StopByName("FadeOutAudio");
			} catch {}
			audio.volume = 1f;
			audio.time = 0f;
			audio.Play();
			downState = true;
		}
		
		else if(type == TrainingGarage.ChassisProblemType.Scratch && tool == TrainingGarage.ChassisRepairTool.Hammer) {
			if(fill <= 0f) return;
			
			BroadcastMessage("SetStateSprite", true, SendMessageOptions.DontRequireReceiver);
			if(hammerHit != null)
				AudioSource.PlayClipAtPoint(hammerHit, Vector3.zero);
			if(sparks != null) {
				// Reads the first touch, so this path expects at least one active touch.
				Vector3 tap = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
				tap.z = 0;
				Instantiate(sparks, tap, Quaternion.identity);
			}
			fill -= HAMMER_STRENGTH * (TrainingGarageRegistry.cFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 0.5f : 1f);
			if(fill <= 0f)
				OnProblemSolved(this);
		}
	}
	
	void Deactivate() {
		activeObject = false;
		((CircleCollider2D)transform.collider2D).radius = 1.3f;
		gameObject.layer = originalLayer;
	}
	
	void SetHighlight(bool active) {
		if(highlight != null)
			highlight.enabled = fill > 0f && active;
	}
	
	void AudioVolume(float volume) {
		audio.volume = volume;
	}
	
	void ResetAudio() {
		audio.volume = 1f;
		audio.Stop();
	}
}
