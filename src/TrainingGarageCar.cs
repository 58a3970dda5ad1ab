/*
 * Drives a garage car's visuals and engine sound. Awake gathers the sprite renderers under every
 * ShakeRotation child as wheel sprites and finds the two rim children. Update then shows those
 * sprites and spins the rims only on frames where the car has moved since the previous frame and
 * lockWheels is off. Start recolors highlights on some cars and applies the shared static stencil
 * sprites. Other callers can swap in small sprites, lower the tyres, or start and stop the engine
 * audio.
 */
using UnityEngine;

public class TrainingGarageCar: MonoBehaviour
{
	public bool enableTyre = true;
	public bool enableRepaint = true;
	public bool enableChassis = true;
	public bool enableEngine = true;
	public bool enableMaintainance = true;
	public bool enableLight = true;
    
	[HideInInspector]
	public int ID;
	
	public Color carColor = Color.white;
	/// <summary>
	/// Only the values 6 and 2 trigger the highlight recolor in Start.
	/// </summary>
	public int symerexColor = -1;
	
	public Transform stencilsLocator;
	
	public Transform spotTyre;
	public Transform spotChassis;
	public Transform spotEngine;
	public Transform spotLight;
	
	public Transform frontTyre;
	public Transform rearTyre;
	
	public Sprite smallAsset;
	public Sprite smallAsset2;

	// Front stencil sprite
	public static Sprite frontStencil = null;
	// Back stencil sprite
	public static Sprite backStencil  = null;
	
	[HideInInspector]
	public bool lockWheels = false;
	
	public SpriteRenderer frontStencilRenderer;
	public SpriteRenderer backStencilRenderer;
	
	public Transform[] dirt;
	public Transform[] cracks;
	
	public AudioClip engineStop;

	SpriteRenderer[] wheels = new SpriteRenderer[0];
	Transform[] rims = new Transform[0];
	private Vector3 lastPosition = new Vector3();
	
	private Transform t;
	
	void Awake()
	{
		t = transform;
		
		var wheels = new System.Collections.Generic.List<SpriteRenderer>();
		foreach(var r in GetComponentsInChildren<ShakeRotation>())
		{
			foreach(var spr in r.GetComponentsInChildren<SpriteRenderer>())
			{
				wheels.Add(spr);
			}
		}
		this.wheels = wheels.ToArray();
		
		// Update rotates both entries, so each child must exist under exactly these names.
		rims = new Transform[]
		{
			t.FindChild("Rim (Rear)"),
			t.FindChild("Rim (Front)")
		};
	}
	
	void Start()
	{
		if(symerexColor == 6 || symerexColor == 2)
		{
			// It's a remakeable symerex car, fix wrong lines color
			var highLights = GetComponentsInChildren<PulseHiglight>();
			foreach(var h in highLights)
			{
				((SpriteRenderer)h.renderer).color = TrainingGarageRegistry.repaintColors[0];
			}
		}
		
		lastPosition = t.position;
		
		if(frontStencil != null && frontStencilRenderer != null)
		{
			frontStencilRenderer.sprite = frontStencil;
		}
		// The back stencil appears only once rFixes has reached the difficulty C threshold.
		if(backStencil != null && TrainingGarageRegistry.rFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C && backStencilRenderer != null)
		{
			backStencilRenderer.sprite = backStencil;
		}
	}
	
	void Update()
	{
		foreach(var wheel in wheels)
		{
			// Wheel sprites are visible only while the car moves and its wheels are unlocked.
			wheel.enabled = (t.position != lastPosition) && (lockWheels == false);
		}
		
		if(t.position != lastPosition && lockWheels == false)
		{
			// The rims turn at -270 degrees per second around Z, scaled by frame time. At 60 fps
			// that is -270 / 60 = -4.5 degrees per frame.
			rims[0].Rotate(Vector3.forward * -270 * Time.deltaTime);
			rims[1].Rotate(Vector3.forward * -270 * Time.deltaTime);
		}
		lastPosition = t.position;
	}
	
	public void SetSmallAsset()
	{
		if(smallAsset != null)
		{
			((SpriteRenderer)renderer).sprite = smallAsset;
		}
		
		var asset2 = transform.FindChild("smallAsset2");
		
		if(smallAsset2 != null && asset2 != null)
		{
			SpriteRenderer spr;
			if((spr = asset2.GetComponent<SpriteRenderer>()) != null)
			{
				spr.sprite = smallAsset2;
			}
		}
	}
	
	public void PushDownWheels()
	{
		if(frontTyre != null)
		{
			// Each call lowers the tyres by another 0.15 world units, so repeated calls add up.
			frontTyre.position -= Vector3.up * 0.15f;
		}
		if(rearTyre != null)
		{
			rearTyre.position -= Vector3.up * 0.15f;
		}
	}
	
	public void TurnEngine(bool on)
	{
		// A car with no AudioSource ignores both turning the engine on and the stop clip.
		if(audio == null)
		{
			return;
		}
		
		if(on)
		{
			audio.Play();
		}
		else
		{
			if(engineStop != null)
			{
				AudioSource.PlayClipAtPoint(engineStop, Vector3.zero);
			}
			
			audio.Stop();
		}
	}
}
