// HexGrid: the signed bounds on q, r and S, the tiles they allow, and world/hex conversion.
using System;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using Xunit;

public class HexGridTests
{
	static readonly HexGrid Grid = new HexGrid(new Vector3Int(2, 1, 2), new Vector3(10f, -5f, 0f), 4f);

	[Theory]
	[InlineData(2, -1, true)]   // q and r at their bounds, S = -1
	[InlineData(-2, 1, true)]
	[InlineData(3, -1, false)]  // q beyond 2
	[InlineData(0, 2, false)]   // r beyond 1
	[InlineData(2, 1, false)]   // S = -3 beyond 2
	public void TilesLieWithinEverySignedBound(int q, int r, bool onGrid)
	{
		Assert.Equal(onGrid, Grid.IsPointOnGrid(new HexCoord(q, r)));
	}

	[Fact]
	public void AllTilesAreTheRectangleLessItsCornersAndRoundTripThroughTheWorld()
	{
		var tiles = Grid.AllTiles().ToList();
		Assert.Equal(5 * 3 - 2, tiles.Count); // (2,1) and (-2,-1) break the S bound
		Assert.Equal(tiles.Count, tiles.Distinct().Count());
		Assert.All(tiles, t => Assert.Equal(t, Grid.WorldToHexCoord(Grid.HexCoordToWorld(t))));
		Assert.Equal(new Vector2(10f, -5f), Grid.HexCoordToWorld(HexCoord.zero));
		Assert.Throws<Exception>(() => new HexGrid(new Vector3Int(1, 1, 1), Vector3.zero, 0f).WorldToHexCoord(Vector2.zero));
	}
}
