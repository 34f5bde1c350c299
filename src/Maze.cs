using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's grid: a perfect maze made from its size and seed, so that a run repeats; the bots
/// pick their walk points from it.
/// </summary>
public class Maze : MonoBehaviour
{
    public static Maze instance;
    public int width = 8;
    public int height = 8;
    public int seed = 1;
    public float cellSize = 2f;
    /// <summary>
    /// (2 width + 1) by (2 height + 1) cells, true where open: rooms at odd indices, walls between
    /// them and around the border. Cell (x, z) stands at position + cellSize * (x, 0, z).
    /// </summary>
    public bool[,] maze;
    private System.Random random;

    private void Awake()
    {
        instance = this;
        random = new System.Random(seed);
        maze = new bool[2 * width + 1, 2 * height + 1];
        // Depth-first carving from the first room: each step opens the wall to a room not yet
        // reached, so every room is reached once and no loop is made.
        Stack<(int x, int z)> stack = new Stack<(int x, int z)>();
        maze[1, 1] = true;
        stack.Push((1, 1));
        while (stack.Count > 0)
        {
            (int x, int z) = stack.Peek();
            List<(int x, int z)> next = new List<(int x, int z)>();
            foreach ((int dx, int dz) in new[] { (2, 0), (-2, 0), (0, 2), (0, -2) })
            {
                if (0 < x + dx && x + dx < maze.GetLength(0) && 0 < z + dz && z + dz < maze.GetLength(1) && !maze[x + dx, z + dz])
                    next.Add((x + dx, z + dz));
            }
            if (next.Count == 0)
            {
                stack.Pop();
                continue;
            }
            (int nx, int nz) = next[random.Next(next.Count)];
            maze[(x + nx) / 2, (z + nz) / 2] = true;
            maze[nx, nz] = true;
            stack.Push((nx, nz));
        }
    }

    /// <summary>
    /// One random cell's world point when the cell is open and not the one that from stands in,
    /// else null.
    /// </summary>
    public Vector3? GetDestination(Vector3 from)
    {
        int x = random.Next(maze.GetLength(0));
        int z = random.Next(maze.GetLength(1));
        Vector3 cell = (from - transform.position) / cellSize;
        if (!maze[x, z] || (x == Mathf.RoundToInt(cell.x) && z == Mathf.RoundToInt(cell.z)))
            return null;
        return transform.position + cellSize * new Vector3(x, 0, z);
    }
}
