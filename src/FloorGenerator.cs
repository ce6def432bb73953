/*
 * Lays the path ahead of the player one tile at a time. Update keeps generating while the cursor,
 * the spot for the next tile, is inside the camera frustum, so the path reaches just past the
 * view. Each batch lays a short straight run in the current direction, then picks the next
 * direction at random, never turning straight from left to right or back. Every tile comes from
 * the object pool, gets a colour that changes every floorCountPerColorChanging tiles, and is
 * linked to the tile before it through nextFloor.
 */
using UnityEngine;

public class FloorGenerator : Ex.MonoBehaviourEx
{
    #region Variable

    // Enums
    private enum GenerateDirection
    {
        Left,
        Right,
        Front,
    }

    // Public
    public GameObject floorPrefab = null;
    public Ex.GameObjectPool floorObjectPool = null;
    public Color[] floorColors = null;
    public Camera mainCamera = null;
    public Vector3 floorSize = Vector3.one;
    /// <summary>
    /// Tiles per colour band; GameManager divides its landing count by the same value to get the
    /// level.
    /// </summary>
    public int floorCountPerColorChanging = 100;

    // Private
    private Vector3 cursor = Vector3.zero;
    private GenerateDirection generateDirection = GenerateDirection.Front;
    private int floorCount = 0;
    private Floor lastGeneratedFloor = null;

    #endregion

    #region API

    /// <summary>
    /// Tests a box the size of one tile centred at position against the camera's frustum planes;
    /// Floor also uses this to decide when a passed tile is out of view.
    /// </summary>
    public bool IsInCamera(Vector3 position)
    {
        return GeometryUtility.TestPlanesAABB(
            GeometryUtility.CalculateFrustumPlanes(this.mainCamera),
            new Bounds(
                position,
                this.floorSize));
    }

    #endregion

    #region Private

    private void GenerateRandomFloors()
    {
        Ex.Vector2<int> currentDirection;
        {
            // The run uses the direction chosen by the previous call; the random pick below
            // applies to the next run.
            switch (this.generateDirection)
            {
                case GenerateDirection.Left:
                    currentDirection = new Ex.Vector2<int>(-1, 0);
                    break;

                case GenerateDirection.Right:
                    currentDirection = new Ex.Vector2<int>(1, 0);
                    break;

                default:
                    currentDirection = new Ex.Vector2<int>(0, 1);
                    break;
            }
        }

        // Retries until the pick is not the opposite sideways direction, so the path never doubles
        // back; Front is always accepted.
        while (true)
        {
            var randomDirection = EnumUtils.RandomEnum<GenerateDirection>();
            if ((randomDirection == GenerateDirection.Left && this.generateDirection == GenerateDirection.Right)
                || (randomDirection == GenerateDirection.Right && this.generateDirection == GenerateDirection.Left))
            {
                continue;
            }

            this.generateDirection = randomDirection;
            break;
        }

        // With int arguments Unity's Random.Range excludes the maximum, so this is 2 and each run
        // is two tiles long.
        var directionMagnitude = Random.Range(2, 3);
        this.GenerateFloors(
            new Ex.Vector2<int>(
                currentDirection.x * directionMagnitude,
                currentDirection.y * directionMagnitude));
    }

    /// <summary>
    /// Lays the x part first, one tile per unit in the direction of its sign, then the y part; a
    /// negative y lays nothing, and GenerateRandomFloors only passes positive y.
    /// </summary>
    private void GenerateFloors(Ex.Vector2<int> v)
    {
        for (int i = 0; i < Mathf.Abs(v.x); ++i)
        {
            this.GenerateFloor(
                new Ex.Vector2<int>(
                    0 < v.x ? 1 : -1,
                    0));
        }

        for (int i = 0; i < v.y; ++i)
        {
            this.GenerateFloor(
                new Ex.Vector2<int>(
                    0,
                    1));
        }
    }

    private void GenerateFloor(Ex.Vector2<int> direction)
    {
        var floor = this.floorObjectPool.InstantiateAtPool(
            this.floorPrefab);

        // The tile goes at the cursor, then the cursor steps one tile size along the direction,
        // with the vector's y mapped to world z.
        floor.transform.position = this.cursor;
        floor.transform.rotation = Quaternion.identity;
        this.cursor.x += this.floorSize.x * direction.x;
        this.cursor.z += this.floorSize.z * direction.y;

        var floorComp = floor.GetComponent<Floor>();
        // Pooled objects without a Floor component are placed but neither counted, coloured nor
        // linked.
        if (floorComp != null)
        {
            // Counting before use gives the first tile count 1; with 100 per change and 3 colours,
            // tiles 1 to 99 get colour 0, 100 to 199 colour 1, and 300 wraps back to colour 0.
            ++this.floorCount;
            floorComp.Init(
                this,
                this.floorColors[this.floorCount / this.floorCountPerColorChanging % this.floorColors.Length]);

            if (this.lastGeneratedFloor != null)
            {
                this.lastGeneratedFloor.nextFloor = floorComp;
            }
            this.lastGeneratedFloor = floorComp;
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Can lay several runs in one frame, e.g. at start, until the cursor leaves the view.
        while (this.IsInCamera(this.cursor))
        {
            this.GenerateRandomFloors();
        }
    }

    #endregion
}
