using UnityEngine;

public class CircleMesh : MonoBehaviour
{
    Mesh mesh;

    public float radius = 1;
    public int points = 8;

    void Awake()
    {
        CreateMesh();
    }

    void Start()
    {}

    void Update()
    {}

    /// <summary>
    /// Builds a triangle fan with vertex 0 at the centre and `points` rim vertices on a circle of
    /// radius 1, stepping around -Z from straight up.
    /// </summary>
    void CreateMesh()
    {
        // points + center vertex
        int length = points + 1;

        // vertices
        Vector3[] vertices = new Vector3[length];
        // UVs/texcoords
        Vector2[] uvs = new Vector2[length];
        // triangles
        // 3 coordinates per triangle
        int[] triangles = new int[length * 3];

        vertices[0] = Vector3.zero;
        uvs[0] = new Vector2(.5f, .5f);

        // For example, 8 points gives 45 degrees between rim vertices.
        float interval = 360f/(length-1);
        for (int i = 1; i < length; i++)
        {
            vertices[i] = Quaternion.AngleAxis(interval * (i-1), Vector3.back) * Vector3.up;
            // Maps the -1..1 positions into 0..1 UV space. For example, the top vertex (0, 1) gets
            // UV (0.5, 1).
            float uvX = (vertices[i].x + 1) * .5f;
            float uvY = (vertices[i].y + 1) * .5f;
            uvs[i] = new Vector2(uvX, uvY);
        }

        // loop to second to last vertice
        for (int i = 0; i+2 < length; i++)
        {
            int t = i * 3;
            // center
            triangles[t] = 0;
            triangles[t+1] = i + 1;
            triangles[t+2] = i + 2;
        }

        // wrap around
        int lastIndex = triangles.Length - 3;
        // Closes the fan by joining the last rim vertex back to vertex 1.
        triangles[lastIndex] = 0;
        triangles[lastIndex+1] = length - 1;
        triangles[lastIndex+2] = 1;

        // assign value and show
        mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        // Needs a MeshFilter on the same object.
        gameObject.GetComponent<MeshFilter>().mesh = mesh;
    }
}
