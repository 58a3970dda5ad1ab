using System;
using System.IO;
using TrainingGarage;
using UnityEngine;
using Xunit;

/// <summary>
/// The light board paths as TrainingGarageLightRepairManager reads them.
/// </summary>
public class LightBoardTests
{
	[Fact]
	public void PathsFollowTheRepairManagerRules()
	{
		for (int run = 0; run < 500; run++)
		{
			LightBoardNode[] path = new LightBoardGraph().FindPath();
			Assert.True(path.Length >= 3);

			LightBoardNode source = path[0], lamp = path[path.Length - 1], entry = path[path.Length - 2];
			Assert.Equal(TileType.Source, source.type);
			Assert.True((source.row == 0 || source.row == 5) && (source.column == 0 || source.column == 5));
			Assert.Equal(TileType.Target, lamp.type);
			Assert.True(IsCentre(lamp.row, lamp.column));
			// The lamp cables: (2,2) from the west, (2,3) from the east, (3,x) from its side or from below.
			int dRow = entry.row - lamp.row, dColumn = entry.column - lamp.column;
			bool fromSide = dRow == 0 && dColumn == (lamp.column == 2 ? -1 : 1);
			Assert.True(fromSide || (lamp.row == 3 && dRow == 1 && dColumn == 0));

			for (int i = 0; i < path.Length; i++)
			{
				if (i > 0)
					Assert.Equal(1, Math.Abs(path[i].row - path[i - 1].row) + Math.Abs(path[i].column - path[i - 1].column));
				// Equality by cell is how the manager finds a cell's node, and no cell comes twice.
				Assert.Equal(i, Array.IndexOf(path, new LightBoardNode(path[i].row, path[i].column, TileType.Null)));
				if (i == 0 || i == path.Length - 1)
					continue;
				Assert.Equal(TileType.Walkable, path[i].type);
				Assert.False(IsCentre(path[i].row, path[i].column));
				Assert.False((path[i].row == 0 || path[i].row == 5) && (path[i].column == 0 || path[i].column == 5));
			}
		}
	}

	static bool IsCentre(int row, int column)
	{
		return (row == 2 || row == 3) && (column == 2 || column == 3);
	}
}

/// <summary>
/// Garage levels and progress from the fix counters, kept per avatar through PlayerPrefs.
/// </summary>
[Collection("Engine")]
public class TrainingGarageRegistryTests
{
	[Theory]
	[InlineData(0, 0, 0, 1, 0f)]
	[InlineData(1, 0, 0, 1, 0f)]
	[InlineData(1, 1, 0, 2, 0f)]
	[InlineData(2, 2, 1, 2, 0.5f)]
	[InlineData(5, 4, 3, 3, 4f / 9f)]
	[InlineData(60, 40, 31, 10, 1f)]
	[InlineData(100, 40, 31, 10, 1f)]
	public void LevelAndProgressFollowTheSavedCounters(int tyres, int engines, int lights, int level, float progress)
	{
		string data = Path.Combine(Path.GetTempPath(), "tg-tests-" + Guid.NewGuid().ToString("N"));
		Engine.Reset(data);
		Registry.avatarName = "kid";
		TrainingGarageRegistry.RefreshSavedData();
		TrainingGarageRegistry.tFixes = tyres;
		TrainingGarageRegistry.eFixes = engines;
		TrainingGarageRegistry.lFixes = lights;
		TrainingGarageRegistry.cFixes = TrainingGarageRegistry.rFixes = TrainingGarageRegistry.mFixes = 0;

		// Read back from the PlayerPrefs file in a fresh start, then for another avatar.
		Engine.Reset(data);
		TrainingGarageRegistry.RefreshSavedData();
		Assert.Equal(tyres + engines + lights, TrainingGarageRegistry.totFixes);
		Assert.Equal(level, TrainingGarageRegistry.level);
		Assert.Equal(progress, TrainingGarageRegistry.currentLevelProgress, 3);

		Registry.avatarName = "other";
		TrainingGarageRegistry.RefreshSavedData();
		Assert.Equal(1, TrainingGarageRegistry.level);
		Directory.Delete(data, true);
	}
}
