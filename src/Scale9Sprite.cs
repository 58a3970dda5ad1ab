/*
 * Builds a nine-slice mesh: a 4x4 grid of vertices whose inner rows and columns sit borderSize in
 * from the edges, with UVs that cut the texture into even thirds. The corners therefore keep a
 * fixed world size while widthHeight stretches the edges and the middle. Update compares the
 * inspector fields against last-seen copies. It rebuilds the mesh only when the border, the size
 * or the texture changes, and pushes sorting layer and order to the renderer only when they
 * change. It also runs in edit mode.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Scale9Sprite : MonoBehaviour
{
    public Texture2D scale9Texture;
    
    [Range(0, 10)]
    public float borderSize = 0.15f;
    public Vector2 widthHeight = new Vector2(1f, 1f);
    public string sortingLayer = "Default";
    public int orderInLayer = 0;

    MeshRenderer _renderer;
    public MeshRenderer renderer
    {
        // On first access it caches base.renderer cast to MeshRenderer; after that it returns the
        // cached value.
        get { return _renderer ?? (_renderer = (MeshRenderer)base.renderer); }
        set { _renderer = value; }
    }

    MeshFilter meshFilter;
    Mesh mesh;

    Vector2 lastWidthHeight = new Vector2();
    /// <summary>
    /// Negative infinity never equals a real border, so the first Update always builds the mesh.
    /// </summary>
    float lastBorder = float.NegativeInfinity;
    Texture2D lastTex = null;

    string lastSortingLayer = null;
    /// <summary>
    /// A null layer name and int.MinValue force the first Update to push both sorting values to the
    /// renderer.
    /// </summary>
    int lastOrderInLayer = int.MinValue;

    void Awake()
    {
        // UpdateMesh also returns early when the texture is null, which covers the texture being
        // cleared later.
        if (scale9Texture == null)
        {
            Destroy(this);
            return;
        }
    }

    void Update()
    {
        if (renderer != null && lastSortingLayer != sortingLayer)
        {
            // The chained assignment updates the cached value and the renderer in one step.
            renderer.sortingLayerName = lastSortingLayer = sortingLayer;
        }

        if (renderer != null && lastOrderInLayer != orderInLayer)
        {
            renderer.sortingOrder = lastOrderInLayer = orderInLayer;
        }

        // Only geometry inputs trigger a rebuild; the sorting checks above never do.
        if (lastBorder != borderSize || lastWidthHeight != widthHeight || lastTex != scale9Texture)
        {
            lastBorder = borderSize;
            lastWidthHeight = widthHeight;
            lastTex = scale9Texture;

            UpdateMesh();
        }
    }

    /// <summary>
    /// These methods only change fields; the renderer receives the new values on the next Update.
    /// </summary>
    public void UpdateSortingLayer(string layer)
    {
        sortingLayer = layer;
    }

    public void UpdateSortingOrder(int depth)
    {
        orderInLayer = depth;
    }

    public void IncreaseSortingOrder(int depth)
    {
        orderInLayer += depth;
    }

    void UpdateMesh()
    {
        if (scale9Texture == null)
            return;

        this.renderer = (MeshRenderer)base.renderer;
        this.renderer.receiveShadows = this.renderer.castShadows = false;

        // A new Sprites/Default material is created only when the renderer lacks exactly one
        // non-null shared material. Otherwise the existing material is kept and only its texture
        // is replaced.
        if (this.renderer.sharedMaterials.Length != 1 || this.renderer.sharedMaterials[0] == null)
            this.renderer.sharedMaterials = new Material[] { new Material(Shader.Find("Sprites/Default")) };

        if (meshFilter == null)
            meshFilter = GetComponent<MeshFilter>();

        this.renderer.sharedMaterials[0].mainTexture = scale9Texture;

        // Negative inputs are made positive, and each side is raised to at least twice the border
        // so the two border strips never overlap. For example, a border of 0.15 with a width of
        // 0.2 gives a width of 0.3. The last-seen values were stored before this step, so a
        // clamped value causes one more rebuild on the next Update, after which they match.
        borderSize = Mathf.Abs(borderSize);
        widthHeight.x = Mathf.Abs(widthHeight.x);
        widthHeight.y = Mathf.Abs(widthHeight.y);
        widthHeight.x = Mathf.Max(widthHeight.x, 2f * borderSize);
        widthHeight.y = Mathf.Max(widthHeight.y, 2f * borderSize);

        // The mesh made by the last rebuild is destroyed as its replacement is made.
        if (mesh != null)
            DestroyImmediate(mesh);
        meshFilter.sharedMesh = mesh = new Mesh();
        // These are half-extents, so the mesh is centred on the object's origin.
        float width2 = widthHeight.x * 0.5f, height2 = widthHeight.y * 0.5f;
        // Vertices are stored row by row from top to bottom and left to right, so index = row * 4
        // + column. For a width of 1 and a border of 0.15, the columns sit at x = -0.5, -0.35,
        // 0.35 and 0.5.
        Vector3[] vertices = new Vector3[]
        {
            new Vector3(-width2, height2),
            new Vector3(-width2 + borderSize, height2),
            new Vector3(width2 - borderSize, height2),
            new Vector3(width2, height2),

            new Vector3(-width2, height2 - borderSize),
            new Vector3(-width2 + borderSize, height2 - borderSize),
            new Vector3(width2 - borderSize, height2 - borderSize),
            new Vector3(width2, height2 - borderSize),

            new Vector3(-width2, -height2 + borderSize),
            new Vector3(-width2 + borderSize, -height2 + borderSize),
            new Vector3(width2 - borderSize, -height2 + borderSize),
            new Vector3(width2, -height2 + borderSize),

            new Vector3(-width2, -height2),
            new Vector3(-width2 + borderSize, -height2),
            new Vector3(width2 - borderSize, -height2),
            new Vector3(width2, -height2),
        };
        // These are the 1/3 and 2/3 cut lines that split the texture into a 3x3 grid of equal
        // cells.
        float uvX = 1.0f / 3.0f, uvX2 = uvX * 2.0f;
        // UV rows run from v 0 upwards while vertex rows run from the top down, so the top row of
        // vertices takes v 1, the texture's top.
        Vector2[] uv = new Vector2[]
        {
            new Vector2(0, 1),
            new Vector2(uvX, 1),
            new Vector2(uvX2, 1),
            new Vector2(1, 1),

            new Vector2(0, uvX2),
            new Vector2(uvX, uvX2),
            new Vector2(uvX2, uvX2),
            new Vector2(1, uvX2),

            new Vector2(0, uvX),
            new Vector2(uvX, uvX),
            new Vector2(uvX2, uvX),
            new Vector2(1, uvX),

            new Vector2(0, 0),
            new Vector2(uvX, 0),
            new Vector2(uvX2, 0),
            new Vector2(1, 0)
        };
        // Every normal points along +z.
        Vector3[] normals = new Vector3[vertices.Length];
        for (int i = 0; i < normals.Length; i++)
            normals[i] = Vector3.forward;
        // Each of the 9 cells is two triangles over its four corner indices; for example, the
        // top-left cell uses 0, 1, 4 and 5.
        int[] triangles = new int[]
        {
            //top left
			0,1,4,4,1,5,
            //top middle
			1,2,5,5,2,6,
            //top right
			6,2,3,6,3,7,
            //middle left
			8,4,5,8,5,9,
            //middle middle
			9,5,6,9,6,10,
            //middle right
			10,6,7,10,7,11,
            //bottom left
			12,8,9,12,9,13,
            //bottom middle
			13,9,10,13,10,14,
            //bottom right
			14,10,11,14,11,15
        };

        // Triangles are assigned last because Unity checks their indices against the vertex array
        // already set.
        meshFilter.sharedMesh.vertices = vertices;
        meshFilter.sharedMesh.normals = normals;
        meshFilter.sharedMesh.uv = uv;
        meshFilter.sharedMesh.triangles = triangles;
    }
}
