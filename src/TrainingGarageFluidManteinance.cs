/*
 * Lets the player tilt a fluid container over a tank and pour. While pressed, Update maps the
 * touch's world x from the rest x to targetPosition.x onto 0..1 and lerps position and tilt by it.
 * Only full tilt pours, adding FILL_RATE per second and firing OnTankFilled, then OnOverFill, as
 * fill passes 1. MouseDown starts the press and opens the plug; lifting every touch tweens the
 * container back and closes the plug. UpdateMonitor shows the level on the indicator's material.
 */
using UnityEngine;

public class TrainingGarageFluidManteinance : MonoBehaviour
{
	const float FILL_RATE = 0.25f; // 0.25 per second

	public string fluidID;
	public GameObject plug;
	public ParticleSystem fluid;
	public ParticleSystem exceed;
	public MeshRenderer indicator;
	public Vector3 targetPosition;
	public Transform restPosition;
	public float targetRotationDegrees = -45f;
	public SpriteRenderer glow;
	public AudioClip fluidSelect;

	Vector3 initialPosition = new Vector3();
	Vector3 initialRotation = new Vector3();
	Vector3 targetRotation = new Vector3();

	bool downState = false;
	float fill = 0f;
	bool filled = false;
	bool exceeded = false;

	public event System.Action<string> OnTankFilled = (string fID) => {
	};
	public event System.Action<string> OnOverFill = (string fID) => {
	};

	Material fillMonitor;
	Transform t;

	void Awake()
	{
		t = transform;
		initialPosition = restPosition == null ? t.position : restPosition.position;
		initialRotation = t.eulerAngles;
		targetRotation = Vector3.forward*targetRotationDegrees;

		// A start between 0 and 0.5 means 2 to 4 seconds of pouring to fill; e.g. a start of 0.3
		// needs 0.7 / 0.25 = 2.8 s.
		fill = Random.Range(0f, 0.5f);

		if (indicator != null) {
			fillMonitor = indicator.material;
		}

		// The container bounces from where it was placed onto the rest marker after one second.
		// The marker is then destroyed, since its position is already copied into initialPosition.
		if (restPosition != null) {
			iTween.MoveTo(gameObject, iTween.Hash("delay", 1f, "time", 1f, "position", initialPosition, 
			                                      "easetype", iTween.EaseType.easeOutBounce));
			Destroy(restPosition.gameObject);
			restPosition = null;
		}
	}

	void Start()
	{
		UpdateMonitor();
	}

	void Update()
	{
		if(downState) {
			// Release
			if (Input.touches.Length == 0) {
				downState = false;
				if(glow != null) glow.enabled = false;
				// Move fluid back to rest position
				iTween.MoveTo(gameObject, iTween.Hash("time", FILL_RATE, "position", initialPosition, 
				                                      "easetype", iTween.EaseType.easeInOutSine));
				iTween.RotateTo(gameObject, iTween.Hash("time", FILL_RATE, "z", initialRotation.z, 
				                                        "easetype", iTween.EaseType.easeInOutSine));

				if(fluid != null && fluid.isPlaying) fluid.Stop();
				// audio is read without a null check here and below, so the object needs an
				// AudioSource.
				if(audio.isPlaying) audio.Stop();
				if(exceed != null && exceed.isPlaying) exceed.Stop();

				MovePlug(true);
			}
			// Drag
			else {
				float xAccum = Camera.main.ScreenToWorldPoint(Input.touches[0].position).x;
				// Touches at or past targetPosition.x give 1, the only value that pours; touches
				// left of the rest x give 0.
				float xDist = Utils.RangeMapperClamp(xAccum, initialPosition.x, targetPosition.x, 0f, 1f);
				t.position = Vector3.Lerp(initialPosition, targetPosition, xDist);
				t.eulerAngles = Vector3.Lerp(initialRotation, targetRotation, xDist);
				if (fluid != null) {
					if (xDist >= 1f) {
						if(!fluid.isPlaying) fluid.Play();
						if(!audio.isPlaying) audio.Play();
						fill += Time.deltaTime * FILL_RATE;
						// fill is capped back at 1 on each pass. OnTankFilled can fire again after
						// Error clears filled, but OnOverFill fires at most once.
						if (fill > 1f) {
							if(!filled) {
								OnTankFilled(fluidID);
								filled = true;
							} else if (!exceeded) {
								OnOverFill(fluidID);
								exceeded = true;
							}
							fill = 1f;
							if (exceed != null) {
								if(!exceed.isPlaying) exceed.Play();
							}
						}
					} else {
						if(fluid.isPlaying) fluid.Stop();
						if(audio.isPlaying) audio.Stop();
						if(exceed != null) {
							if(exceed.isPlaying) exceed.Stop();
						}
					}
				}

				UpdateMonitor();
			}
		}
	}

	public void Fill()
	{
		filled = true;
		fill = 1f;
		UpdateMonitor();
	}

	public void Error()
	{
		filled = false;
		// e.g. 0.6 becomes 0.35, never below 0.
		fill = Mathf.Clamp01(fill - FILL_RATE);
		UpdateMonitor();
	}
	
	void MouseDown()
	{
		downState = true;
		if(fluidSelect != null) {
			AudioSource.PlayClipAtPoint(fluidSelect, Vector3.zero);
		}
		// Stops the return and bounce tweens so they don't fight the drag for the transform.
		iTween.Stop(gameObject);
		MovePlug(false);
		if(glow != null) glow.enabled = true;
	}

	void MovePlug(bool close)
	{
		if(plug == null) return;
		iTween.Stop(plug);
		iTween.MoveTo(plug, iTween.Hash("time", FILL_RATE, "islocal", true, "x", close ? 0f : 0.7f, "y", close ? 0f : 0.4f, 
		                                "easetype", iTween.EaseType.easeInOutSine));
		iTween.RotateTo(plug, iTween.Hash("time", FILL_RATE, "islocal", true, "z", close ? 0f : -60f, 
		                                  "easetype", iTween.EaseType.easeInOutSine));
	}

	void UpdateMonitor()
	{
		if(fillMonitor != null) {
			// 1 - fill is mapped from 0..1 onto 0.01..0.95, so a fuller tank sets a lower _Cutoff.
			fillMonitor.SetFloat("_Cutoff",
			                     Utils.RangeMapper(1f - fill, 0f, 1f, 0.01f, 0.95f));
		}
	}
}
