using UnityEngine;

/// <summary>
/// A cell of the light repair board on a path. Two nodes are equal when they name the same cell,
/// whatever their type, so a path can be searched with Array.IndexOf.
/// </summary>
public class LightBoardNode
{
	public int row;
	public int column;
	public TrainingGarage.TileType type;

	public LightBoardNode(int row, int column, TrainingGarage.TileType type)
	{
		this.row = row;
		this.column = column;
		this.type = type;
	}

	public override bool Equals(object obj)
	{
		LightBoardNode other = obj as LightBoardNode;
		return other != null && other.row == row && other.column == column;
	}

	public override int GetHashCode()
	{
		return row * TrainingGarageRegistry.GRID_SIZE + column;
	}
}
