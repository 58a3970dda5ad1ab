/*
 * Builds a flat ring mesh between an outer circle large enough to cover the view and an inner
 * circle scaled by aperture, leaving an open spot in the middle. Each Update moves the spot toward
 * the target (or the world origin when there is none) by followSpeed of the remaining distance.
 * The mesh is rebuilt only when the spot, the aperture or the point count has changed. After each
 * rebuild, the object is parented to the camera and placed just past its near clip plane at the
 * spot's viewport position.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpotLightSimulator : MonoBehaviour 
{
    public Camera cameraBinding;

    [Range(0.0f, 1.0f)]
    public float followSpeed = 0.5f;
    
    public Transform target;

    Vector3 targetSpot = Vector3.zero;

    [Range(0.0f, 1.0f)]
    public float aperture = 1;

    [Range(4, 64)]
    public int circumferencePoints = 12;
    public bool useAdaptiveCircumferencePoints;

    private int adaptiveCircumferencePoints;

    /// <summary>
    /// MARGIN places the mesh 5% beyond the near clip plane. RADIUS_OVERFLOW stretches the outer
    /// radius to 1.5 times the view diagonal.
    /// </summary>
    const float MARGIN = 1.05f;
    const float RADIUS_OVERFLOW = 1.5f;

    /// <summary>
    /// A value of -1 cannot match any valid setting, so the first Update always builds the mesh.
    /// </summary>
    float lastAperture = -1;
    float lastResolution = -1;

    Vector3 cacheV3 = Vector3.zero;

    Transform t;
    Vector3[] outerCircumference;
    Vector3[] innerCircumference;

	void Awake () 
    {
        if(cameraBinding == null)
        {
            cameraBinding = Camera.main;
        }
        t = transform;
        meshFilter = GetComponent<MeshFilter>();
        base.renderer.material = new Material(Shader.Find("Unlit/Masked Colored"));
        transform.localPosition = Vector3.forward * (Mathf.Abs(Camera.main.transform.localScale.z) + 20);
	}
	
	void Update ()
    {
        // With followSpeed 0.5, the spot covers half of the remaining distance each frame; 1 jumps
        // straight to the target and 0 never moves.
        cacheV3 = Vector3.Lerp(targetSpot, (target == null) ? Vector3.zero : target.position, followSpeed);
        
        // These are exact equality tests, so rebuilds continue every frame until the eased spot
        // stops changing.
        if (aperture == lastAperture && cacheV3 == targetSpot && circumferencePoints == lastResolution)
            return;

        targetSpot = cacheV3;
        lastAperture = aperture;
        lastResolution = circumferencePoints;

        CalculateMesh();
	}

    MeshFilter meshFilter;
    void CalculateMesh()
    {
        if (!this.enabled || cameraBinding == null)
        {
            meshFilter.mesh = null;
            System.GC.Collect();

            return;
        }

        // The point count runs from half of circumferencePoints at aperture 0 to all of them at
        // aperture 1. For example, 12 points at aperture 0.5 gives 9. The halving uses integer
        // division, so 13 points halves to 6.
        adaptiveCircumferencePoints = useAdaptiveCircumferencePoints ? (int)Mathf.Lerp((float)(circumferencePoints/2),
                                                                     (float)circumferencePoints,
                                                                     aperture) : circumferencePoints;

        // The corners (0,0) and (1,1) of the viewport span the view diagonal at that depth.
        // Because the spot is clamped to the view, even a spot sitting in a corner leaves the
        // whole view covered.
        float radius = Vector3.Distance(cameraBinding.ViewportToWorldPoint(new Vector3(0, 0, cameraBinding.nearClipPlane * MARGIN)),
                                        cameraBinding.ViewportToWorldPoint(new Vector3(1, 1, cameraBinding.nearClipPlane * MARGIN))) * RADIUS_OVERFLOW;


		int mirrorVertex = 0;
		int mirrorTriangle = 0;

        // Vertices are interleaved: each even index is an outer point and the next odd index is
        // the inner point at the same angle. Six indices per angle give two triangles for each of
        // the n segments.
        Vector3[] vertices      = new Vector3[adaptiveCircumferencePoints * 2];
        int[] triangles         = new int[vertices.Length * 3];
        Vector2[] uv            = new Vector2[vertices.Length];
        Vector3[] normals       = new Vector3[vertices.Length];

        for(int i = 0; i < uv.Length; i++)
            uv[i] = Vector2.zero;

        for (int i = 0; i < normals.Length; i++)
            normals[i] = Vector3.back;

        // For example, 12 points gives steps of 2π/12, which is 30 degrees.
        float stepAngle = (2f * Mathf.PI) / adaptiveCircumferencePoints;
        float angle = 0f;
        Vector3 normal = new Vector3(1f, 1f);

        for (int i = 0; i < adaptiveCircumferencePoints; i++)
        {
            mirrorVertex = i * 2;

            angle = i * stepAngle;
            normal.x = Mathf.Cos(angle);
            normal.y = Mathf.Sin(angle);

            vertices[mirrorVertex] = normal * radius;
            vertices[mirrorVertex + 1] = normal * radius * aperture;

            if (i == 0)
                continue;

            // Segment i joins angles i-1 and i. On the last angle, the six extra slots close the
            // ring back to vertices 0 and 1, which fills the final six entries of the array.
            mirrorTriangle = (i - 1) * 6;

            triangles[mirrorTriangle] = mirrorVertex + 1;
            triangles[mirrorTriangle + 1] = mirrorVertex - 2;
            triangles[mirrorTriangle + 2] = mirrorVertex - 1;

            triangles[mirrorTriangle + 3] = mirrorVertex + 1;
            triangles[mirrorTriangle + 4] = mirrorVertex;
            triangles[mirrorTriangle + 5] = mirrorVertex - 2;

            if (i < adaptiveCircumferencePoints - 1)
                continue;

            triangles[mirrorTriangle + 6] = 1;
            triangles[mirrorTriangle + 7] = mirrorVertex;
            triangles[mirrorTriangle + 8] = mirrorVertex + 1;

            triangles[mirrorTriangle + 9] = 1;
            triangles[mirrorTriangle + 10] = 0;
            triangles[mirrorTriangle + 11] = mirrorVertex;
        }

        // The last mesh goes first: a mesh is not freed with its last reference.
        if (meshFilter.sharedMesh != null)
            DestroyImmediate(meshFilter.sharedMesh);
        meshFilter.mesh = new Mesh();

        meshFilter.mesh.vertices    = vertices;
        meshFilter.mesh.normals     = normals;
        meshFilter.mesh.uv          = uv;
        meshFilter.mesh.triangles   = triangles;

        // The viewport position is clamped to 0..1, so an off-screen target puts the spot at the
        // screen edge.
        cacheV3 = cameraBinding.WorldToViewportPoint(targetSpot);
        cacheV3.x = Mathf.Clamp01(cacheV3.x);
        cacheV3.y = Mathf.Clamp01(cacheV3.y);
        cacheV3.z = cameraBinding.nearClipPlane * MARGIN;
        cacheV3 = cameraBinding.ViewportToWorldPoint(cacheV3);

        t.parent = cameraBinding.transform;
        t.position = cacheV3;
        t.localEulerAngles = Vector3.zero;
    }
}
