/*
 * Builds one stretch of procedural terrain at Start, choosing a grass, rock or moon generator from
 * the level field. Each generator runs once across 501 columns. For every column it samples Perlin
 * noise offset by a shared seed plus the object's rounded x. That one height feeds three outputs
 * at once: the render mesh vertices, a closed PolygonCollider2D outline, and coin (and, in one
 * scene, obstacle) spawn checks at the column's world x. The finished meshes go to fixed child
 * indices, so the children must be in the expected order.
 */
using UnityEngine;

public class Generator : MonoBehaviour
{

    public enum LevelType { Grass, Rock, Moon }
    public LevelType level;
    public GameObject coinPrefab;

    /// <summary>
    /// Shared by every generator; MenuManager.Start sets it to a random value from 0 to 1999 each
    /// time the menu loads.
    /// </summary>
    public static int seed;
    /// <summary>
    /// Adding the rounded world x makes chunks continue one another: with seed 7, a chunk at x=0
    /// samples noise inputs 7..507 and a chunk at x=500 starts at 507, so their heights meet.
    /// </summary>
    private int currentSeed;

    public GameObject[] obstacles;

    /// <summary>
    /// Each generator overwrites this before its column loop, because GenerateCoins reads it on
    /// every column.
    /// </summary>
    private int coinRate = 100;
    /// <summary>
    /// 501 columns span 500 units, so a chunk placed 500 units further on begins exactly on this
    /// chunk's last column.
    /// </summary>
    private int width = 501;
    /// <summary>
    /// At 0.02 per column, the base octave crosses one unit of noise input every 50 columns.
    /// </summary>
    private static float frequency = 0.02f;
    /// <summary>
    /// Static and rewritten on every column by each generator from world x, so it always holds the
    /// last column's value.
    /// </summary>
    private static float amplitude = 5;

    // Use this for initialization
    void Start()
    {
        Physics2D.gravity = new Vector2(0, -12);
        currentSeed = seed + Mathf.RoundToInt(transform.position.x);


        if (level == LevelType.Grass)
        {
            GenerateGrassLevel();
        }

        if (level == LevelType.Rock)
        {
            GenerateRockLevel();
        }

        if (level == LevelType.Moon)
        {
            GenerateMoonLevel();
            // Set after generation and overrides the gravity assigned above, so only moon levels
            // get the weaker pull.
            Physics2D.gravity = new Vector2(0, -2);
        }


    }

    /// <summary>
    /// Grass terrain is built from two meshes. The surface mesh has three vertices per column: back
    /// top edge, front top edge, and a lower front lip. The fill mesh has two vertices per column
    /// and reaches from just under the surface down to y=-20.
    /// </summary>
    void GenerateGrassLevel()
    {

        Mesh mesh = new Mesh();
        Mesh meshCollider = new Mesh();
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();

        Vector3[] vertices = new Vector3[width * 3];
        Vector3[] verticesCollider = new Vector3[width * 2];
        // One outline point per column plus two bottom corners that close the polygon.
        Vector2[] path = new Vector2[width + 2];

        Vector2[] uvs = new Vector2[width * 3];
        Vector2[] uvsCollider = new Vector2[width * 2];

        // Bottom-left corner of the collider outline; the matching bottom-right corner is added
        // after the loop.
        path[0] = new Vector2(0, -20);

        float yPos = 0.0f;

        int a;
        int b;

        float percentage = 0;

        // The "Toundra" scene packs coin groups every 50 units instead of every 100.
        if (Application.loadedLevelName == "Toundra")
        {
            coinRate = 50;
        }
        else
        {
            coinRate = 100;
        }

        for (int x = 0; x < width; x++)
        {
            // Hills grow with world x: amplitude is 3 at world x 0 and 13 at world x 400.
            amplitude = 3 + (transform.position.x + x) * 0.025f;
            percentage = (x * 1.0f) / width;

            // Two octaves sampled along the noise plane's diagonal: the base octave scaled by
            // amplitude, plus a three-times-faster octave scaled by 2 for small bumps.
            yPos = Mathf.PerlinNoise((x + currentSeed) * frequency, (x + currentSeed) * frequency) * amplitude +
                    Mathf.PerlinNoise((x + currentSeed) * frequency * 3, (x + currentSeed) * frequency * 3) * 2;

            a = x * 3;
            b = x * 2;

            vertices[a] = new Vector3(x, yPos, 4);
            uvs[a] = new Vector2(percentage, 1);

            vertices[a + 1] = new Vector3(x, yPos, -2.5f);
            uvs[a + 1] = new Vector2(percentage, .25f);

            // Integer Random.Range(10,18) yields 10..17, so the lip hangs 1.0 to 1.7 below the
            // surface and varies per column.
            vertices[a + 2] = new Vector3(x, yPos - Random.Range(10, 18) * 1.0f / 10, -2.5f);
            uvs[a + 2] = new Vector2(percentage, 0);

            // Fill top sits 0.1 below the surface at z=-2.3, close to the front strip's z of -2.5.
            verticesCollider[b] = new Vector3(x, yPos - 0.1f, -2.3f);
            uvsCollider[b] = new Vector2(percentage, 1);

            verticesCollider[b + 1] = new Vector3(x, -20, -2.3f);
            uvsCollider[b + 1] = new Vector2(percentage, 0);

            path[x + 1] = new Vector2(x, yPos);

            // Spawn checks use world x so coin spacing lines up across chunks, while vertices and
            // the path use local x.
            GenerateCoins(transform.position.x + x, yPos);
            GenerateObstacle(transform.position.x + x, yPos);
        }
        path[width + 1] = new Vector2(width, -20);

        mesh.vertices = vertices;
        mesh.uv = uvs;

        meshCollider.vertices = verticesCollider;
        meshCollider.uv = uvsCollider;

        collider.SetPath(0, path);

        int[] triangles = new int[width * 24];
        int[] trianglesCollider = new int[width * 12];

        int index = 0;
        int indexCollider = 0;

        a = 0;
        b = 0;
        // Stops at width-1 because each step joins column x to column x+1 (vertices a+3..a+5). For
        // x=0 the quads are (0,1,3,4), the top strip from back to front edge, and (1,2,4,5), the
        // front face down to the lip.
        for (int x = 0; x < width - 1; x++)
        {
            a = x * 3;
            b = x * 2;

            triangles[index++] = (a + 4);
            triangles[index++] = (a + 1);
            triangles[index++] = (a);

            triangles[index++] = (a);
            triangles[index++] = (a + 3);
            triangles[index++] = (a + 4);

            triangles[index++] = (a + 5);
            triangles[index++] = (a + 2);
            triangles[index++] = (a + 1);

            triangles[index++] = (a + 4);
            triangles[index++] = (a + 5);
            triangles[index++] = (a + 1);


            // One quad per step: for x=0, vertices 0 and 1 (top and bottom of column 0) with 2 and
            // 3 of column 1.
            trianglesCollider[indexCollider++] = (b + 3);
            trianglesCollider[indexCollider++] = (b + 1);
            trianglesCollider[indexCollider++] = (b);

            trianglesCollider[indexCollider++] = (b);
            trianglesCollider[indexCollider++] = (b + 2);
            trianglesCollider[indexCollider++] = (b + 3);
        }

        mesh.triangles = triangles;
        // Normals are derived from the triangles, so this must follow the triangles assignment.
        mesh.RecalculateNormals();
        meshCollider.triangles = trianglesCollider;
        meshCollider.RecalculateNormals();

        // sharedMaterial edits the material asset itself, so every renderer using it gets this
        // tiling. width / 2 is integer division, giving 250 repeats.
        transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector3(width / 2, 5);
        transform.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector3(width / 2, 15);

        // Children 0/1 get the surface and fill meshes, and pairs 2/3 and 4/5 reuse the same mesh
        // objects, so six children are needed in this order.
        transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = mesh;
        transform.GetChild(1).GetComponent<MeshFilter>().sharedMesh = meshCollider;

        transform.GetChild(2).GetComponent<MeshFilter>().sharedMesh = mesh;
        transform.GetChild(3).GetComponent<MeshFilter>().sharedMesh = meshCollider;

        transform.GetChild(4).GetComponent<MeshFilter>().sharedMesh = mesh;
        transform.GetChild(5).GetComponent<MeshFilter>().sharedMesh = meshCollider;
    }

    /// <summary>
    /// Rock terrain uses the grass layout of three vertices per column. It adds a per-column depth
    /// jitter and an upward slope, has no fill mesh and spawns no obstacles.
    /// </summary>
    void GenerateRockLevel()
    {

        Mesh mesh = new Mesh();
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();

        Vector3[] vertices = new Vector3[width * 3];
        Vector2[] path = new Vector2[width + 2];

        Vector2[] uvs = new Vector2[width * 3];

        path[0] = new Vector2(0, -20);

        float yPos = 0.0f;

        int a;

        float percentage = 0;


        coinRate = 60;

        for (int x = 0; x < width; x++)
        {

            amplitude = 5 + (transform.position.x + x) * 0.04f;

            // Mathf.Lerp clamps t to 0..1, so detail is 1.0 at amplitude 5 (t=0.2) and reaches 3
            // once amplitude hits 25 at world x 500.
            float detailScale = Mathf.Lerp(0.5f, 3, amplitude / 25);
            // A fast octave (0.5 per column) pushes the back and front edges outward in z by up to
            // about 0.8.
            float depthOffset = Mathf.PerlinNoise((x + currentSeed) * 0.5f, (x + currentSeed) * 0.5f) * 0.8f ;
            percentage = (x * 1.0f) / width;

            yPos = Mathf.PerlinNoise((x + currentSeed) * frequency, (x + currentSeed) * frequency) * amplitude +
                    Mathf.PerlinNoise((x + currentSeed) * frequency * 10, (x + currentSeed) * frequency * 10) * detailScale;

            // Past world x 10 the ground climbs one unit per three of x, so world x 40 is raised
            // by 10. Using world x keeps neighbouring chunks level at their seam.
            if (x + transform.position.x > 10)
            {
                yPos += (x + transform.position.x - 10) / 3;
            }

            a = x * 3;

            vertices[a] = new Vector3(x,  yPos, 1.5f + depthOffset);
            uvs[a] = new Vector2(percentage, 1);

            vertices[a + 1] = new Vector3(x, yPos, -1.5f - depthOffset);
            uvs[a + 1] = new Vector2(percentage, .8f);

            // The lower vertex drops 8 and shifts to z -6, so the front face slants in z instead
            // of hanging straight down.
            vertices[a + 2] = new Vector3(x, yPos - 8, -6f - depthOffset);
            uvs[a + 2] = new Vector2(percentage, 0);

            path[x + 1] = new Vector2(x, yPos);

            GenerateCoins(transform.position.x + x, yPos);
        }
        path[width + 1] = new Vector2(width, -20);

        mesh.vertices = vertices;
        mesh.uv = uvs;

        collider.SetPath(0, path);

        int[] triangles = new int[width * 24];

        int index = 0;

        a = 0;
        for (int x = 0; x < width - 1; x++)
        {
            a = x * 3;

            triangles[index++] = (a + 4);
            triangles[index++] = (a + 1);
            triangles[index++] = (a);

            triangles[index++] = (a);
            triangles[index++] = (a + 3);
            triangles[index++] = (a + 4);

            triangles[index++] = (a + 5);
            triangles[index++] = (a + 2);
            triangles[index++] = (a + 1);

            triangles[index++] = (a + 4);
            triangles[index++] = (a + 5);
            triangles[index++] = (a + 1);
        }

        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector3(width / 2, 6);
        // All four children share one mesh; only child 0's material tiling is set.
        transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = mesh;
        transform.GetChild(1).GetComponent<MeshFilter>().sharedMesh = mesh;
        transform.GetChild(2).GetComponent<MeshFilter>().sharedMesh = mesh;
        transform.GetChild(3).GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    /// <summary>
    /// Moon terrain uses four vertices per column across two profiles: a smooth distant ridge and
    /// the playable surface with three circular craters. Three quad strips join them.
    /// </summary>
    void GenerateMoonLevel()
    {

        Mesh mesh = new Mesh();
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();

        Vector3[] vertices = new Vector3[width * 4];
        Vector2[] path = new Vector2[width + 2];

        Vector2[] uvs = new Vector2[width * 4];

        // The bottom sits at -50, below the deepest crater point of -25.
        path[0] = new Vector2(0, -50);

        float yPos = 0.0f;
        float yPosBottom = 0.0f;

        int a;

        float percentage = 0;

        // Serves as the crater radius and also as the z of the ridge's front edge.
        float offset = 25;

        bool onCrater = false;

        coinRate = 80;

        float[] craters = new float[3];
        // Integer ranges exclude the upper bound, so crater centres land at 145..174, 275..304 and
        // 405..439 in local x.
        craters[0] = Random.Range(120, 150) + offset;
        craters[1] = Random.Range(250, 280) + offset;
        craters[2] = Random.Range(380, 415) + offset;

        for (int x = 0; x < width; x++)
        {

            amplitude = 3 + (transform.position.x + x) * 0.01f;
            percentage = (x * 1.0f) / width;

            onCrater = false;
            for (int c = 0; c < craters.Length; c++)
            {
                // Within 25 of a centre, the surface follows a lower semicircle of radius 25. At
                // the centre yPos is -25; 15 away it is -sqrt(625-225) = -20; it reaches 0 at the
                // rim.
                if (craters[c] - offset < x && craters[c] + offset > x)
                {
                    yPos = -Mathf.Sqrt(-Mathf.Pow(x - craters[c], 2) + Mathf.Pow(offset, 2));
                    onCrater = true;
                }
            }

            // Outside craters, the base octave gets a 15x octave weighted 0.75, giving finer,
            // lower grit than grass.
            if (!onCrater)
            {
                yPos = Mathf.PerlinNoise((x + currentSeed) * frequency, (x + currentSeed) * frequency) * amplitude +
                        Mathf.PerlinNoise((x + currentSeed) * frequency * 15, (x + currentSeed) * frequency * 15) * 0.75f;
            }


            // The ridge uses the base octave alone, so it tracks the surface's broad shape without
            // craters or fine detail.
            yPosBottom = Mathf.PerlinNoise((x + currentSeed) * frequency, (x + currentSeed) * frequency) * amplitude;

            a = x * 4;

            // Vertices run far to near: ridge at z=150 and z=25, then surface at z=5 and z=-20.
            vertices[a] = new Vector3(x, yPosBottom, 150);
            uvs[a] = new Vector2(percentage, 1);

            vertices[a + 1] = new Vector3(x, yPosBottom, offset);
            uvs[a + 1] = new Vector2(percentage, .5f);

            vertices[a + 2] = new Vector3(x, yPos, 5);
            uvs[a + 2] = new Vector2(percentage, .25f);

            vertices[a + 3] = new Vector3(x, yPos, -20);
            uvs[a + 3] = new Vector2(percentage, 0);

            path[x + 1] = new Vector2(x, yPos);

            GenerateCoins(transform.position.x + x, yPos);
        }
        path[width + 1] = new Vector2(width, -50);

        mesh.vertices = vertices;
        mesh.uv = uvs;

        collider.SetPath(0, path);

        int[] triangles = new int[width * 36];

        int index = 0;

        a = 0;
        for (int x = 0; x < width - 1; x++)
        {
            a = x * 4;

            // For x=0: (0,1,4,5) is the ridge top, (1,2,5,6) the wall from ridge to surface, and
            // (2,3,6,7) the surface strip.
            triangles[index++] = (a + 5);
            triangles[index++] = (a + 1);
            triangles[index++] = (a);

            triangles[index++] = (a);
            triangles[index++] = (a + 4);
            triangles[index++] = (a + 5);



            triangles[index++] = (a + 6);
            triangles[index++] = (a + 2);
            triangles[index++] = (a + 1);

            triangles[index++] = (a + 1);
            triangles[index++] = (a + 5);
            triangles[index++] = (a + 6);



            triangles[index++] = (a + 7);
            triangles[index++] = (a + 3);
            triangles[index++] = (a + 2);

            triangles[index++] = (a + 2);
            triangles[index++] = (a + 6);
            triangles[index++] = (a + 7);

        }

        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale = new Vector3(width, 80);
        transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    /// <summary>
    /// Places up to three coins per coinRate span, at remainders 10, 12 and 14, one unit above the
    /// surface. The % is an exact float remainder of world x, so hits need the chunk's x to be
    /// whole. With coinRate 100, world 210, 212 and 214 spawn coins.
    /// </summary>
    void GenerateCoins(float position, float height)
    {
        // Skips world x below 20, which drops the very first group at 10..14.
        if (position < 20)
        {
            return;
        }

        if (position % coinRate == 10 || position % coinRate == 12 || position % coinRate == 14)
        {

            // Yaw is a random integer from 0 to 179 degrees. Coins are parented under "Manager"
            // when it exists, otherwise they stay at scene root.
            GameObject newCoin = Instantiate(coinPrefab, new Vector3(position, height + 1, 0), Quaternion.Euler(0, Random.Range(0, 180), 0)) as GameObject;
            if (GameObject.Find("Manager"))
            {
                newCoin.transform.parent = GameObject.Find("Manager").transform;
            }
        }
    }
    /// <summary>
    /// Runs only in the "Toundra" scene and is called only by the grass generator. Each call draws
    /// a new divisor from 50 to 149, so a column spawns obstacles[0] only when its draw leaves
    /// remainder 10, e.g. world 110 with a draw of 100.
    /// </summary>
    void GenerateObstacle(float position, float height)
    {
        if (Application.loadedLevelName != "Toundra")
        {
            return;
        }

        if (position % Random.Range(50, 150) == 10)
        {

            GameObject newObs = Instantiate(obstacles[0], new Vector3(position, height, 0), Quaternion.identity) as GameObject;
            if (GameObject.Find("Manager"))
            {
                newObs.transform.parent = GameObject.Find("Manager").transform;
            }
        }
    }
}
