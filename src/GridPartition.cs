/*
 * Buckets the level into a fixed grid of cells kept in static fields, so any code can look up the
 * cell under a world point along with its precomputed neighbours. Start builds the cells and links
 * each to itself and its surrounding cells; GetCellFromWorld and GetCellOrNull depend on s_grid,
 * which stays null until then. When TrackEntity is set, Update slides every cell horizontally to
 * stay centred on that entity's x while keeping this object's y. Cells carry sets of enemies,
 * repulsion entities and experience items that callers such as Bullet read.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridPartition : MonoBehaviour
{
    [SerializeField] private Vector2Int _gridDimensions;
    [SerializeField] private float _cellSize;

    public static GridPartition Instance;
    /// <summary>
    /// Static, so a second GridPartition would overwrite the grid and settings of the first.
    /// </summary>
    private static GridPartitionCell[,] s_grid;
    private static Vector2Int s_gridDimensions;
    private static float s_cellSize;
    private static Vector2 s_offset;

    [HideInInspector]
    public Transform TrackEntity;

    /// <summary>
    /// Offsets to the eight surrounding cells, clockwise from the one above.
    /// </summary>
    private readonly Vector2Int[] NeighbourDirections = new Vector2Int[8]
    {
        new Vector2Int(0, 1),
        new Vector2Int(1, 1),
        new Vector2Int(1, 0),
        new Vector2Int(1, -1),
        new Vector2Int(0, -1),
        new Vector2Int(-1, -1),
        new Vector2Int(-1, 0),
        new Vector2Int(-1, 1),
    };

    private void Start()
    {
        // These must be set before CalculateOffset, which reads them.
        s_gridDimensions = _gridDimensions;
        s_cellSize = _cellSize;
        // Centres the grid on this object: a 10×4 grid with cell size 2 gets an offset of position
        // minus (10, 4).
        s_offset = CalculateOffset(transform.position);

        s_grid = new GridPartitionCell[_gridDimensions.x, _gridDimensions.y];

        for (int x = 0; x < _gridDimensions.x; x++)
        {
            for (int y = 0; y < _gridDimensions.y; y++)
            {
                Vector2 origin = new(x * _cellSize, y * _cellSize);
                origin += s_offset;

                s_grid[x, y] = new GridPartitionCell
                {
                    X = x,
                    Y = y,
                    Origin = origin,
                };
            }
        }

        for (int x = 0; x < _gridDimensions.x; x++)
        {
            for (int y = 0; y < _gridDimensions.y; y++)
            {
                // Out-of-range coordinates return null, so edge cells get fewer links; a corner
                // cell holds four cells including itself.
                s_grid[x, y].NeighboursAndSelf.Add(s_grid[x, y]);

                foreach (var direction in NeighbourDirections)
                {
                    var cell = GetCellOrNull(new Vector2Int(x + direction.x, y + direction.y));
                    if (cell != null)
                    {
                        s_grid[x, y].NeighboursAndSelf.Add(cell);
                    }
                }
            }
        }
    }

    private void Update()
    {
        if (TrackEntity == null)
        {
            return;
        }

        // Only Origins move, so neighbour links stay valid while the grid follows the tracked
        // entity's x.
        s_offset = CalculateOffset(new Vector2(TrackEntity.position.x, transform.position.y));
        for (int x = 0; x < _gridDimensions.x; x++)
        {
            for (int y = 0; y < _gridDimensions.y; y++)
            {
                Vector2 origin = new(x * _cellSize, y * _cellSize);
                origin += s_offset;
                s_grid[x, y].Origin = origin;
            }
        }
    }

    private Vector2 CalculateOffset(Vector2 centrePoint)
    {
        return centrePoint - new Vector2(s_gridDimensions.x * 0.5f * s_cellSize, s_gridDimensions.y * 0.5f * s_cellSize);
    }

    public static GridPartitionCell GetCellFromWorld(Vector2 position)
    {
        // Origins are cell centres, so adding half a cell aligns cell edges with whole multiples.
        // With cell size 2 and zero offset, x = 0.9 gives 1.9 / 2 → column 0 and x = 1.1 gives 2.1
        // / 2 → column 1.
        position = position - s_offset + (Vector2.one * 0.5f * s_cellSize);

        // Flooring makes a value of -0.5 column -1, so points below or left of the grid return null.
        return GetCellOrNull(new Vector2Int(Mathf.FloorToInt(position.x / s_cellSize), Mathf.FloorToInt(position.y / s_cellSize)));
    }

    public static GridPartitionCell GetCellOrNull(Vector2Int coordinates)
    {
        if (coordinates.x < 0 || coordinates.x >= s_gridDimensions.x || coordinates.y < 0 || coordinates.y >= s_gridDimensions.y)
        {
            return null;
        }

        return s_grid[coordinates.x, coordinates.y];
    }

    /// <summary>
    /// Draws each cell as a square centred on its Origin, only in play mode once the grid exists.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (s_grid == null)
        {
            return;
        }

        for (int x = 0; x < _gridDimensions.x; x++)
        {
            for (int y = 0; y < _gridDimensions.y; y++)
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawWireCube(s_grid[x, y].Origin, Vector2.one * _cellSize);

                s_grid[x, y].DrawDebugGizmos();
            }
        }
    }
}

public class GridPartitionCell
{
    /// <summary>
    /// Includes the cell itself so a caller can scan the 3×3 block with one loop.
    /// </summary>
    public HashSet<GridPartitionCell> NeighboursAndSelf = new();

    public HashSet<RepulsionEntity> RepulsionEntities = new();
    public HashSet<Enemy> Enemies = new();
    public HashSet<ExperienceItem> PowerUpItems = new();

    public int X;
    public int Y;

    public Vector2 Origin;

    /// <summary>
    /// Lines run from the cell centre to each entity, in a colour per set.
    /// </summary>
    public void DrawDebugGizmos()
    {
        Gizmos.color = Color.green;
        foreach (var entity in RepulsionEntities)
        {
            Gizmos.DrawLine(Origin, entity.transform.position);
        }

        Gizmos.color = Color.yellow;
        foreach (var entity in Enemies)
        {
            Gizmos.DrawLine(Origin, entity.transform.position);
        }

        Gizmos.color = Color.red;
        foreach (var entity in PowerUpItems)
        {
            Gizmos.DrawLine(Origin, entity.transform.position);
        }
    }
}

public class GridPartitionEntity : MonoBehaviour
{

}
