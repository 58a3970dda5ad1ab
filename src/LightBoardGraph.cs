using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Draws the random wire path of the light repair board: from a corner battery through adjacent
/// cells to the lamp in the central 2x2 block.
/// </summary>
public class LightBoardGraph
{
	/// <summary>
	/// Lamp cell and the cell it may be entered from (lamp row, lamp column, entry row, entry
	/// column), as TrainingGarageLightRepairManager's lightCables allow.
	/// </summary>
	static readonly int[][] lampEntries = new int[][]
	{
		new int[] {2, 2, 2, 1}, new int[] {2, 3, 2, 4},
		new int[] {3, 2, 3, 1}, new int[] {3, 2, 4, 2},
		new int[] {3, 3, 3, 4}, new int[] {3, 3, 4, 3}
	};

	static readonly int[][] steps = new int[][] { new int[] {-1, 0}, new int[] {1, 0}, new int[] {0, -1}, new int[] {0, 1} };

	/// <summary>
	/// Returns the path: a Source node at a corner, Walkable nodes one step apart with no cell twice,
	/// then the Target lamp node. It never crosses the central block or another corner.
	/// </summary>
	public LightBoardNode[] FindPath()
	{
		int last = TrainingGarageRegistry.GRID_SIZE - 1;
		int corner = UnityEngine.Random.Range(0, 4);
		int[] lamp = lampEntries[UnityEngine.Random.Range(0, lampEntries.Length)];

		List<LightBoardNode> path = new List<LightBoardNode>();
		path.Add(new LightBoardNode(corner < 2 ? 0 : last, corner % 2 == 0 ? 0 : last, TrainingGarage.TileType.Source));
		Walk(path, lamp[2], lamp[3]);
		path.Add(new LightBoardNode(lamp[0], lamp[1], TrainingGarage.TileType.Target));
		return path.ToArray();
	}

	/// <summary>
	/// Depth-first search with random steps that lean towards the goal; true once the goal is on
	/// the path.
	/// </summary>
	bool Walk(List<LightBoardNode> path, int goalRow, int goalColumn)
	{
		LightBoardNode at = path[path.Count - 1];
		if (at.row == goalRow && at.column == goalColumn)
			return true;

		List<LightBoardNode> next = new List<LightBoardNode>();
		foreach (int[] s in steps)
		{
			LightBoardNode n = new LightBoardNode(at.row + s[0], at.column + s[1], TrainingGarage.TileType.Walkable);
			if (IsFree(n.row, n.column) && !path.Contains(n))
				next.Add(n);
		}
		foreach (LightBoardNode n in next.OrderBy(c => System.Math.Abs(c.row - goalRow) + System.Math.Abs(c.column - goalColumn) + UnityEngine.Random.Range(0, 3)).ToList())
		{
			path.Add(n);
			if (Walk(path, goalRow, goalColumn))
				return true;
			path.RemoveAt(path.Count - 1);
		}
		return false;
	}

	/// <summary>
	/// A wire may lie on any board cell but the corners (battery places) and the lamp block.
	/// </summary>
	static bool IsFree(int row, int column)
	{
		int last = TrainingGarageRegistry.GRID_SIZE - 1;
		if (row < 0 || column < 0 || row > last || column > last)
			return false;
		if ((row == 0 || row == last) && (column == 0 || column == last))
			return false;
		return !((row == 2 || row == 3) && (column == 2 || column == 3));
	}
}
