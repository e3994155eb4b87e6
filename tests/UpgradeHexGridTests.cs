// UpgradeHexGrid without the scene: what a tile holds, whether a chip fits, when the board is
// full, and which installed chips a dragged chip would help. The weapon holds (0,0) and (1,0)
// of the 7-tile board.
using Settworks.Hexagons;
using UnityEngine;
using Xunit;

public class UpgradeHexGridTests
{
	UpgradeHexGrid _board;
	UpgradeProfile _profile;

	void Begin()
	{
		TestGame.Start();
		_profile = TestGame.Run().UpgradeProfile;
		_board = new GameObject("Board").AddComponent<UpgradeHexGrid>();
		_board.HexGrid = new HexGrid(Game.Config.GridDimensions, Vector3.zero, 70f);
	}

	Chip Pair(string template)
	{
		Chip chip = new Chip(Assets.Get<ChipTemplate>(template));
		chip.ComponentOffsets.Add(HexCoord.zero);
		chip.ComponentOffsets.Add(new HexCoord(1, 0));
		return chip;
	}

	[Fact]
	public void ChipsFitOnFreeOnGridTilesOrTheirOwn()
	{
		Begin();
		Chip weapon = _profile.InstalledChips[0];
		Chip offGrid = UpgradeProfileTests.Place(_profile, "DamageUp", 5, 5);
		Assert.Null(_board.GetContent(new HexCoord(5, 5)));
		Assert.Same(weapon, _board.GetContent(new HexCoord(1, 0)));

		Chip moving = Pair("DamageUp");
		Assert.True(_board.CanChipFit(moving, new HexCoord(-1, 1)));
		Assert.False(_board.CanChipFit(moving, new HexCoord(-1, 0)));  // onto the weapon
		Assert.False(_board.CanChipFit(moving, new HexCoord(1, -1)));  // (2,-1) is off the board
		Assert.True(_board.CanChipFit(weapon, new HexCoord(-1, 0)));   // shifting over its own tile
		_profile.InstalledChips.Remove(offGrid);

		foreach (var free in new[] { new HexCoord(1, -1), new HexCoord(0, -1), new HexCoord(-1, 0), new HexCoord(-1, 1) })
			UpgradeProfileTests.Place(_profile, "DamageUp", free.q, free.r);
		_board.CheckIsFull();
		Assert.False(_profile.IsMaxLevel);
		UpgradeProfileTests.Place(_profile, "DamageUp", 0, 1);
		_board.CheckIsFull();
		Assert.True(_profile.IsMaxLevel);
	}

	[Theory]
	[InlineData("FireSign", 0, "FrostRune", 0, true)]    // an effect it can receive
	[InlineData("FireSign", 0, "PlusOne", 0, true)]      // a level bonus below its maximum
	[InlineData("FireSign", 3, "PlusOne", 0, false)]     // already at its maximum
	[InlineData("Grimoire", 0, "SwiftShoes", 0, true)]   // a global two levels below its maximum
	[InlineData("Grimoire", 0, "SwiftShoes", 1, false)]
	[InlineData("FireSign", 0, "StaminaSaver", 0, true)] // a shared stat where negative is better
	[InlineData("FireSign", 0, "KillNova", 0, true)]
	[InlineData("FireSign", 0, "SunSign", 0, false)]     // spell card onto spell card
	[InlineData("ProcBolt", 0, "DamageUp", 0, true)]
	[InlineData("ProcBolt", 0, "KillNova", 0, false)]    // trigger onto trigger
	[InlineData("DamageUp", 0, "FireSign", 0, true)]
	[InlineData("DamageUp", 0, "DamageUp", 0, false)]    // modifier onto modifier
	public void DraggedChipsHelpByEffectLevelOrSharedStats(string installed, int installedLevel, string dragged, int draggedLevel, bool helps)
	{
		Begin();
		Chip a = new Chip(Assets.Get<ChipTemplate>(installed)) { Level = installedLevel };
		Chip b = new Chip(Assets.Get<ChipTemplate>(dragged)) { Level = draggedLevel };
		Assert.Equal(helps, _board.DoChipsProvideBonuses(a, b));
	}
}
