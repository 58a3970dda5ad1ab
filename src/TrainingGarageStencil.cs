/*
 * Runs a spray-paint task on a stencil. SetStencil builds a quad mesh and a transparent canvas
 * texture sized from the stencil sprite's texture. MouseMove then paints a disc of pixels into the
 * canvas where a raycast hit the mesh, weighted so the opaque parts of the stencil stay unpainted.
 * On release, CheckPaintAcion measures how much of the open area is painted and raises
 * OnBrushReleased with that share. On the InputControls layer the object instead follows the touch
 * and reports the InputControlsChild collider under it through OnStencilPositioned.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshCollider))]
public class TrainingGarageStencil: MonoBehaviour
{
	#region BrushData
	/// <summary>
	/// Holds the pixel offsets of one quadrant of a disc, which MouseMove mirrors into all four
	/// quadrants.
	/// </summary>
	private struct BrushData
	{
		public int radius;
		
		private int[][] _q4Offsets;
		
		public BrushData(int newRadius)
		{
			radius = newRadius;
			_q4Offsets = new int[0][];
		
			SetRadius(newRadius);
		}
		
		public int[][] q4Offsets
		{
			get
			{
				return _q4Offsets;
			}
		}
		
		/// <summary>
		/// Keeps every (i, j) with 0 ≤ i, j &lt; radius whose distance from the origin is below
		/// radius. For radius 2 it keeps (0,0), (0,1), (1,0) and (1,1), since sqrt(2) ≈ 1.41 &lt;
		/// 2. A radius of 0 or less yields no offsets, so nothing gets painted.
		/// </summary>
		public void SetRadius(int newRadius)
		{
			radius = newRadius;
			var pixels = new System.Collections.Generic.List<int[]>();
	
			for(var i=0; i<radius; i++)
			{
				for(var j=0; j<radius; j++)
				{
					if(Mathf.Sqrt(i*i + j*j) < radius)
					{
						pixels.Add(new int[]{i,j});
					}
				}
			}

			_q4Offsets = pixels.ToArray();
		}
	}
	#endregion

	public const int PIXELS_TO_UNITS = 300;
	
	public Sprite targetShape;
	
	/// <summary>
	/// Read only once, in Start, so later changes do not resize the brush.
	/// </summary>
	public int brushRadius = 15;
	private float unitsToPixels = 1f;
	
	public SpriteRenderer mask;
	public SpriteRenderer drop;
	public SpriteRenderer outline;
	
	//=================================================================
	//	SOUNDS
	//=================================================================
	public AudioClip spray;
	public AudioClip wash;
	//=================================================================

	public GameObject sprayLocator;
	private Vector3 sprayLocatorInitPosition = Vector3.zero;
	
	public SpriteRenderer[] sprayColorLayers;
	
	private TrainingGarage.StencilBrush _brush = TrainingGarage.StencilBrush.None;
	
	/// <summary>
	/// The empty default delegates let both events be raised without null checks.
	/// </summary>
	public event System.Action<TrainingGarageStencil, float> OnBrushReleased = delegate{};
	public event System.Action<TrainingGarageStencil, Vector3> OnStencilPositioned = delegate{};
	
	public float completion
	{
		get
		{
			return _completion;
		}
	}
	
	private Texture2D _targetShape;
	
	private MeshFilter meshFilter;

	private Texture2D canvasTexture;
	public Texture2D paintTexture
	{
		get
		{
			return canvasTexture;
		}
	}
	
	public TrainingGarage.StencilBrush brush
	{
		get
		{
			return _brush;
		}
		set
		{
			_brush = value;
			// Only brush values that index repaintColors recolor the spray layers, at half alpha.
			// Other values change the brush but leave the layers as they are.
			if((int)value > -1 && (int)value < TrainingGarageRegistry.repaintColors.Length)
			{
				var c = TrainingGarageRegistry.repaintColors[(int)value];
				c.a = 0.5f;
				foreach(var r in sprayColorLayers)
				{
					r.color = c;
				}
			}
		}
	}

	private bool downState;
	private BrushData brushData;
	private float _completion;
	
	private GameObject g;
	private Transform t;
	
	private Vector3 cacheV3 = new Vector3();

	public bool isHidden
	{
		get
		{
			return !outline.enabled;
		}
	}
	
	void Awake()
	{
		g = gameObject;
		t = transform;
		
		// This is 1/300, matching PIXELS_TO_UNITS, so a 600-pixel-wide texture gives a 2-unit-wide
		// quad.
		unitsToPixels = 0.0033333334f;
		meshFilter = GetComponent<MeshFilter>();
	}

	void Start()
	{
		brushData = new BrushData(brushRadius);
	}
	
	void Update()
	{
		// Nothing happens without a press or a brush. A color brush also needs a stencil loaded,
		// but the eraser works without one.
		if(downState == false || brush == TrainingGarage.StencilBrush.None || (mask.sprite == null && brush != TrainingGarage.StencilBrush.Eraser))
		{
			return;
		}
		
		// A touch that ended, was canceled or disappeared counts as a release here as well as in
		// MouseUp. Off the InputControls layer, that release evaluates completion.
		if(Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
		{
			audio.Stop();
			downState = false;
			
			if(g.layer != LayerMask.NameToLayer("InputControls"))
			{
				CheckPaintAcion();
			}
			// Puts the locator back where MouseDown recorded it.
			sprayLocator.transform.localPosition = sprayLocatorInitPosition;
			try
			{
				var anim = sprayLocator.GetComponentInChildren<Animator>();
				if(anim)
				{
					anim.Play("spray_tutorial");
				}
			}
			catch(System.Exception e)
			{
				Debug.Log("[SPRAY] Error while starting tutorial animation: " + e.Message);
			}
		}
		else if(g.layer == LayerMask.NameToLayer("InputControls") && Input.touches.Length > 0)
		{
			// On the InputControls layer, both the stencil and the spray locator follow the finger
			// at z 0.
			cacheV3 = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
			cacheV3.z = 0;
			sprayLocator.transform.position = t.position = cacheV3;
		}
		else
		{
			cacheV3 = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
			cacheV3.z = 0;
			
			sprayLocator.transform.position = cacheV3;
		}
	}
	
	public void SetStencil(Sprite sprite)
	{
		// The texture must be set before InitTexture, which sizes everything from it. A null
		// sprite leaves the previous mesh and canvas in place but disables raycast hits.
		_targetShape = sprite == null ? null : sprite.texture;
		InitTexture();
		mask.sprite = drop.sprite = sprite;
		collider.enabled = sprite != null;
	}
	
	public void RemoveStencil()
	{
		mask.sprite = null;
	}
	
	public void Show()
	{
		outline.enabled = drop.enabled = mask.enabled = true;
	}
	
	public void Hide()
	{
		outline.enabled = drop.enabled = mask.enabled = false;
		SetTutorialActive(false);
		audio.Stop();
	}
	
	/// <summary>
	/// Counts the open pixels (stencil alpha ≤ 0.5) and, among them, the painted ones (canvas alpha
	/// ≥ 0.5). For example, 1000 open pixels with 250 painted gives 0.25. With no open pixels, 0f /
	/// 0f yields NaN rather than an exception. Any thrown exception, such as from an unreadable
	/// texture, returns 0.
	/// </summary>
	public float UpdatedCompletion()
	{
		try
		{
			var mask = 0;
			var paint = 0;
			var target = _targetShape.GetPixels();
			var t = canvasTexture.GetPixels();
			// Indices are matched pixel for pixel between the two textures.
			for(var i=0; i<target.Length; i++)
			{
				if(target[i].a <= 0.5f)
				{
					mask++;
					if(t[i].a >= 0.5f)
					{
						paint++;
					}
				}
			}
			
			t = null;
			target = null;
				
			System.GC.Collect();
			
			return (float)paint / (float)mask;
		}
		catch
		{
			return .0f;
		}
	}
	
	public void Clear()
	{
		if(paintTexture == null)
		{
			return;
		}
		
		// For performance reasons just clear completely
		var colors = paintTexture.GetPixels();
		for(var i=0; i<colors.Length; i++)
		{
			colors[i] = Color.clear;
		}
		
		paintTexture.SetPixels(colors);
		paintTexture.Apply();
	}
	
	public void SetTutorialActive(bool active)
	{
		if(sprayLocator == null)
		{
			return;
		}
		
		sprayLocator.SetActive(active);
	}

	private void ForceDownState(bool down)
	{
		downState = down;
	}
	
	void MouseDown()
	{
		downState = true;

		// Spraying starts only on the Paintable layer, and the eraser uses the wash clip instead
		// of the spray clip.
		if(brush != TrainingGarage.StencilBrush.None && g.layer == LayerMask.NameToLayer("Paintable"))
		{
			if(!sprayLocator.activeSelf)
			{
				sprayLocator.SetActive(true);
			}
			sprayLocator.GetComponentInChildren<Animator>().Play("spray_paint");
			audio.clip = brush == TrainingGarage.StencilBrush.Eraser ? wash : spray;
			audio.Play();
			// Records the locator's start so a release can return it there.
			sprayLocatorInitPosition = sprayLocator.transform.localPosition;
		}
	}
	
	void MouseUp()
	{
		audio.Stop();
		downState = false;
		
		if(g.layer == LayerMask.NameToLayer("InputControls"))
		{
			// Position the stencil when we touch somewhere in the InputControls layer
			cacheV3 = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
			RaycastHit2D hit2;
			// A linecast from a point to itself finds the InputControlsChild collider under the
			// touch, and that collider's position is reported.
			if(hit2 = Physics2D.Linecast(cacheV3, cacheV3, 1 << LayerMask.NameToLayer("InputControlsChild")))
			{
				OnStencilPositioned(this, hit2.transform.position);
			}
		}
		else
		{
			// Evaluates paint completion and performs the input action (task ending, failure, success...)
			CheckPaintAcion();
		}
	}

	void CheckPaintAcion()
	{
		var newCompletion = UpdatedCompletion();
		// Completion is stored before listeners run, so they can read it through the completion
		// property.
		OnBrushReleased(this, _completion = newCompletion);
		// A result below the tolerance replays the tutorial animation.
		if(newCompletion < TrainingGarageRepaintUIManager.SPRAY_COMPLETION_TOLERANCE)
		{
			try
			{
				sprayLocator.GetComponentInChildren<Animator>().Play("spray_tutorial");
			}
			catch
			{
				Debug.Log("[SPRAY] Error while starting tutorial animation");
			}
		}
	}
	
	void MouseMove(RaycastHit hit)
	{
		if(downState == false || brush == TrainingGarage.StencilBrush.None || g.layer == LayerMask.NameToLayer("InputControls"))
		{
			return;
		}
		
		{
		var coords = new int[2];
		var uv = hit.textureCoord;
		// Converts UV to a pixel: uv (0.5, 0.25) on a 600×400 canvas gives pixel (300, 100).
		coords[0] = Mathf.FloorToInt(uv.x * canvasTexture.width);
		coords[1] = Mathf.FloorToInt(uv.y * canvasTexture.height);
		
		var pixel = new int[2];
		
		Color color;
		
		if(brush != TrainingGarage.StencilBrush.Eraser)
		{
			color = TrainingGarageRegistry.repaintColors[(int)brush];
		}
		else
		{
			color = Color.clear;
		}
		
		// Each offset is written in four mirrored positions around the hit pixel. Each write has
		// its own try, so an exception skips only that one pixel.
		for(var i=0; i < brushData.q4Offsets.Length; i++)
		{
			try
			{
				pixel[0] = coords[0] + brushData.q4Offsets[i][0];
				pixel[1] = coords[1] + brushData.q4Offsets[i][1];
				
				if(brush != TrainingGarage.StencilBrush.Eraser)
				{
					// Alpha is the stencil pixel's transparency times 0.9. A fully transparent
					// pixel gets 0.9, which counts as painted, and an opaque one gets 0. The
					// eraser writes clear regardless of the stencil.
					color.a = (1f - _targetShape.GetPixel(pixel[0], pixel[1]).a) * 0.9f;
				}
				canvasTexture.SetPixel(pixel[0], pixel[1], color);
			}
			catch
			{
			}
			try
			{
				pixel[0] = coords[0] - brushData.q4Offsets[i][0];
				pixel[1] = coords[1] + brushData.q4Offsets[i][1];
				
				if(brush != TrainingGarage.StencilBrush.Eraser)
				{
					color.a = (1f - _targetShape.GetPixel(pixel[0], pixel[1]).a) * 0.9f;
				}
				canvasTexture.SetPixel(pixel[0], pixel[1], color);
			}
			catch
			{
			}
			try
			{
				pixel[0] = coords[0] - brushData.q4Offsets[i][0];
				pixel[1] = coords[1] - brushData.q4Offsets[i][1];
				
				if(brush != TrainingGarage.StencilBrush.Eraser)
				{
					color.a = (1f - _targetShape.GetPixel(pixel[0], pixel[1]).a) * 0.9f;
				}
				canvasTexture.SetPixel(pixel[0], pixel[1], color);
			}
			catch
			{
			}
			try
			{
				pixel[0] = coords[0] + brushData.q4Offsets[i][0];
				pixel[1] = coords[1] - brushData.q4Offsets[i][1];
				
				if(brush != TrainingGarage.StencilBrush.Eraser)
				{
					color.a = (1f - _targetShape.GetPixel(pixel[0], pixel[1]).a) * 0.9f;
				}
				canvasTexture.SetPixel(pixel[0], pixel[1], color);
			}
			catch
			{
			}
		}
		// A single Apply uploads all of this sample's writes at once.
		canvasTexture.Apply();		
		}
	}
	
	private void InitTexture()
	{
		if(_targetShape == null)
		{
			return;
		}
		
		{			
		var newMesh = new Mesh();
		// A 450×300-pixel stencil gives a quad 1.5 by 1 units, centered on the object.
		var vertSize = new Vector2(_targetShape.width  * unitsToPixels, _targetShape.height * unitsToPixels);
		
		newMesh.vertices = new Vector3[]
		{
			new Vector3(vertSize.x * -.5f, vertSize.y * .5f),
			new Vector3(vertSize.x * .5f, vertSize.y * .5f),
			new Vector3(vertSize.x * -.5f, vertSize.y * -.5f),
			new Vector3(vertSize.x * .5f, vertSize.y * -.5f)
		};
		
		newMesh.triangles = new int[]{0, 1, 2, 2, 1, 3};
		
		// The corner UVs run from 0 to 1, so hit.textureCoord maps directly onto canvas pixels.
		// The same mesh feeds the MeshCollider used for those raycasts.
		newMesh.uv = new Vector2[]
		{
			new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f)
		};
		
		newMesh.normals = new Vector3[]
		{
			Vector3.back, Vector3.back, Vector3.back, Vector3.back
		};
		
		meshFilter.mesh = newMesh;
		((MeshCollider)collider).sharedMesh = newMesh;
		}
		
		// The canvas is created only on the first stencil, and later calls keep it and its size.
		if(canvasTexture == null)
		{
			canvasTexture = new Texture2D(_targetShape.width, _targetShape.height, TextureFormat.ARGB32, false);
			
			var c = new Color[canvasTexture.width * canvasTexture.height];
			for(var i=0; i<c.Length; i++)
			{
				c[i] = Color.clear;
			}
			
			canvasTexture.SetPixels(c);
			canvasTexture.Apply();
			
			renderer.material.mainTexture = canvasTexture;
		}
	}
}
