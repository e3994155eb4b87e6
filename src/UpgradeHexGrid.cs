/*
 * Lays out the UI board where chips are installed, with one BoardHighlight per HexGrid cell, and
 * rebuilds it when the screen size changes. It answers which chip covers a cell, whether a chip
 * fits at a new origin, and which tiles to highlight while a chip is dragged. A chip covers Origin
 * plus each of its ComponentOffsets. GenerateBoard must run before the queries, because HexGrid
 * and the tile map are only filled there.
 */
using System.Collections;
using System.Collections.Generic;
using Settworks.Hexagons;
using UnityEngine;

public class UpgradeHexGrid : MonoBehaviour
{
    

    [SerializeField] private RectTransform _container;
    [SerializeField] private Canvas _canvas;
    [SerializeField] private BoardHighlight _hexTile;

    
    public HexGrid HexGrid;
    
    /// <summary>
    /// Maps each board cell to its tile. Only GenerateBoard fills it.
    /// </summary>
    Dictionary<HexCoord, BoardHighlight> _hexToHighlight = new Dictionary<HexCoord, BoardHighlight>();
    
    private int _lastScreenWidth;
    private int _lastScreenHeight;

    public float CellSize { get; private set; }

    public void GenerateBoard()
    {
        Debug.Log("Generating Card Board");
        
        if (_container == null)
            _container = transform as RectTransform;

        if (_canvas == null)
            _canvas = this.GetComponentInParent<Canvas>();

        // Scaling by the canvas scale factor keeps the world-space cell spacing in step with UI
        // scaling.
        CellSize = Game.Config.GridCellSize * _canvas.scaleFactor;
        HexGrid = new HexGrid(Game.Config.GridDimensions, transform.position, CellSize);

        // Old tiles are destroyed before the rebuild. The null check skips tiles Unity has already
        // destroyed.
        foreach (var oldTile in _hexToHighlight.Values)
        {
            if (oldTile != null)
                Destroy(oldTile.gameObject);
        }
        _hexToHighlight.Clear();
        var tileCount = 0;
        foreach (var tile in HexGrid.AllTiles())
        {
            var newTile = Instantiate(_hexTile, HexGrid.HexCoordToWorld(tile), Quaternion.identity, _container);
            _hexToHighlight.Add(tile, newTile);
            tileCount++;
        }

        Debug.Log($"Available upgrade tiles: {tileCount}");

        _lastScreenWidth = Screen.width;
        _lastScreenHeight = Screen.height;
    }

    void Update()
    {
        if (_lastScreenWidth != Screen.width || _lastScreenHeight != Screen.height)
        {
            _lastScreenWidth = Screen.width;
            _lastScreenHeight = Screen.height;
            // The stored size is updated before the coroutine starts, so a single size change
            // starts only one deferred rebuild.
            StartCoroutine(WaitAndUpdateResolution());
        }
    }

    IEnumerator WaitAndUpdateResolution()
    {
        yield return new WaitForEndOfFrame();
        GenerateBoard();
    }

    /// <summary>
    /// Scans each installed chip's cells in turn and returns the first chip covering hex. It
    /// returns null for an empty cell or a cell off the board.
    /// </summary>
    public Chip GetContent(HexCoord hex)
    {
        if (!HexGrid.IsPointOnGrid(hex))
            return null;

        foreach (var chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            var chipOrigin = chip.Origin;
            foreach (var offset in chip.ComponentOffsets)
            {
                if (chipOrigin + offset == hex)
                    return chip;
            }
        }

        return null;
    }

    /// <summary>
    /// Each cell of the chip at newOrigin must be on the board and either empty or already held by
    /// movingChip. This lets a chip move onto cells it partly occupies.
    /// </summary>
    public bool CanChipFit(Chip movingChip, HexCoord newOrigin)
    {
        foreach (var offset in movingChip.ComponentOffsets)
        {
            var hexToCheck = newOrigin + offset;
            if (!HexGrid.IsPointOnGrid(hexToCheck))
                return false;

            var content = GetContent(hexToCheck);
            if (content != null && content != movingChip)
                return false;
        }

        return true;
    }

    public void HighlightTiles(List<HexCoord> coordinates)
    {
        foreach (var coordinate in coordinates)
        {
            // The dictionary indexer throws for a coordinate that is not on the board.
            _hexToHighlight[coordinate].Highlight();
        }
    }

    public void DehighlightAllTiles()
    {
        foreach (var entry in _hexToHighlight)
        {
            entry.Value.Dehighlight();
        }
    }

    /// <summary>
    /// Collects free tiles next to each other installed chip that DoChipsProvideBonuses pairs with
    /// draggedChip. It only adds highlights and never clears any.
    /// </summary>
    public void HighlightApplicableTiles(Chip draggedChip)
    {
        List<HexCoord> freeTilesToHighlight = new List<HexCoord>();
        List<Chip> installedChips = RunProfile.Current.UpgradeProfile.InstalledChips;

        ChipTemplate draggedTemplate = draggedChip.ChipTemplate;

        foreach (var chip in installedChips)
        {
            if (chip == draggedChip)  //skip the chip we're dragging, because that would be silly.
                continue;

            var installedTemplate = chip.ChipTemplate;


            int installedChipMaxLevel = chip.GetMaximumLevel();

            if (DoChipsProvideBonuses(chip, draggedChip))
            {
                freeTilesToHighlight.AddRange(GetFreeTilesAroundDragPosition(chip, draggedChip));
            }
        }

        HighlightTiles(freeTilesToHighlight);
    }

    /// <summary>
    /// The rules are tried in order, and the first match returns true. The Global rule needs the
    /// dragged chip at least two levels below its maximum: with a maximum of 5, level 3 passes and
    /// level 4 fails. The type rules also need StatsInCommon. A SpellCard accepts a Trigger or
    /// Modifier, a Trigger accepts anything except Global or Trigger, and a Modifier accepts a
    /// SpellCard or Trigger.
    /// </summary>
    public bool DoChipsProvideBonuses(Chip chip, Chip draggedChip)
    {


        ChipTemplate installedTemplate = chip.ChipTemplate;
        ChipTemplate draggedTemplate = draggedChip.ChipTemplate;

        if (CanBenefitFromEffects(chip, draggedChip))
        {
            return true;
        }

        // An installed chip below its maximum level counts whenever the dragged chip carries a
        // positive LevelBonus.
        if (chip.Level < chip.GetMaximumLevel() && draggedTemplate.LevelBonus > 0)
        {
           return true;
        }

        if (draggedTemplate.ChipType == ChipType.Global && draggedChip.Level < draggedChip.GetMaximumLevel() - 1 && installedTemplate.LevelBonus > 0)
        {
            return true;
        }

        if (installedTemplate.ChipType == ChipType.SpellCard && StatsInCommon(installedTemplate, draggedTemplate))
        {
            if (draggedTemplate.ChipType == ChipType.Trigger || draggedTemplate.ChipType == ChipType.Modifier)
            {
                return true;
            }

        }

        if (installedTemplate.ChipType == ChipType.Trigger && StatsInCommon(installedTemplate, draggedTemplate))
        {
            if (draggedTemplate.ChipType != ChipType.Global && draggedTemplate.ChipType != ChipType.Trigger)
            {
                return true;
            }
        }


        if (installedTemplate.ChipType == ChipType.Modifier && StatsInCommon(installedTemplate, draggedTemplate))
        {
            if (draggedTemplate.ChipType == ChipType.SpellCard || draggedTemplate.ChipType == ChipType.Trigger)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true when any effect the dragged chip adds equals one the installed chip can
    /// receive. An empty list on either side gives false.
    /// </summary>
    bool CanBenefitFromEffects(Chip chip, Chip draggedChip)
    {
        var installedTemplate = chip.ChipTemplate;

        List<WeaponEffect> draggedEffects = draggedChip.ChipTemplate.AddedWeaponEffects;
        List<WeaponEffect> compatibleEffects = installedTemplate.CanRecieveWeaponEffects;

        foreach (var addedWeaponEffect in draggedEffects)
        {
            foreach (var compatibleEffect in compatibleEffects)
            {
                if (addedWeaponEffect == compatibleEffect)
                {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Stops at the first empty cell, so the profile is marked as maxed only when every cell is
    /// occupied. This method never clears the flag.
    /// </summary>
    public void CheckIsFull()
    {
        foreach (var hex in HexGrid.AllTiles())
        {
            if (GetContent(hex) == null)
            {
                return;
            }
        }

        RunProfile.Current.UpgradeProfile.SetGridMaxed(true);
    }

    /// <summary>
    /// Gathers the on-board neighbours of each of chip's cells that are empty or held by
    /// draggedChip. A neighbour shared by two of chip's cells is added twice.
    /// </summary>
    List<HexCoord> GetFreeTilesAroundDragPosition(Chip chip, Chip draggedChip)
    {
        List<HexCoord> freeTiles = new List<HexCoord>();

        foreach (var offset in chip.ComponentOffsets)
        {
            var realHex = chip.Origin + offset;

            foreach (var neighbor in realHex.Neighbors())
            {
                if (HexGrid.IsPointOnGrid(neighbor))
                {
                    var hexContent = GetContent(neighbor);
                    if (hexContent == null || hexContent == draggedChip)
                        freeTiles.Add(neighbor);
                }
            }
        }

        return freeTiles;
    }

    /// <summary>
    /// Returns true when both templates share a statistic and the dragged chip's level 0 bonus
    /// improves it, meaning positive for normal stats and negative where NegativeIsBetter. For
    /// example, -0.1 on a NegativeIsBetter stat counts, while a bonus of 0 never does.
    /// </summary>
    bool StatsInCommon(ChipTemplate installedTemplate, ChipTemplate draggedTemplate)
    {
        foreach (var installedStat in installedTemplate.StartingStats)
        {
            foreach (var draggedStat in draggedTemplate.StartingStats)
            {
                if (installedStat.Statistic == draggedStat.Statistic)
                {
                    StatisticTemplate statisticToCheck = Game.Config.GetStatisticTemplate(draggedStat.Statistic);
                    float draggedBonus = draggedStat.GetBonusByLevel(0);

                    if (!statisticToCheck.NegativeIsBetter && draggedBonus > 0)
                    {
                        return true;
                    }

                    if (statisticToCheck.NegativeIsBetter && draggedBonus < 0)
                    {
                        return true;
                    }

                }

            }
        }
        return false;
    }
}
