/*
 * Models a bounded hexagonal board in axial coordinates and converts between cells and 2D world
 * positions. A cell is on the board when its three cube components sum to zero and each one lies
 * within plus or minus the matching component of Dimensions. Both world conversions scale the
 * HexCoord layout position by half of CellSize and shift it by WorldOrigin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;

public class HexGrid
{
    public Vector3Int Dimensions { get; private set; }
    public Vector2 WorldOrigin { get; private set; }
    public float CellSize { get; private set; }

    /// <summary>
    /// worldOrigin is a Vector3 but is stored as a Vector2, so its z component is dropped.
    /// </summary>
    public HexGrid(Vector3Int dimensions, Vector3 worldOrigin, float cellSize)
    {
        Dimensions = dimensions;
        WorldOrigin = worldOrigin;
        CellSize = cellSize;
    }

    public bool IsPointOnGrid(HexCoord coordinates)
    {
        if (coordinates.q + coordinates.r + coordinates.S != 0)
            return false;
        if (coordinates.q < -Dimensions.x || coordinates.q > Dimensions.x)
            return false;
        if (coordinates.r < -Dimensions.y || coordinates.r > Dimensions.y)
            return false;
        if (coordinates.S < -Dimensions.z || coordinates.S > Dimensions.z)
            return false;
        return true;
    }

    public HexCoord WorldToHexCoord(Vector2 worldPosition)
    {
        if (CellSize == 0)
            throw new Exception("CellSize is zero. Don't do that");

        // This undoes HexCoordToWorld: with origin (0,0) and CellSize 1, world point (1,0) becomes
        // (2,0) before AtPosition picks the cell.
        return HexCoord.AtPosition((worldPosition - WorldOrigin) / (CellSize * 0.5f));
    }

    public Vector2 HexCoordToWorld(HexCoord hex)
    {
        return hex.Position() * CellSize * 0.5f + WorldOrigin;
    }
    
    public Vector2 HexCoordToOffsetFromCenter(HexCoord hex)
    {
        return hex.Position() * CellSize * 0.5f;
    }

    public IEnumerable<HexCoord> AllTiles()
    {
        // It scans every q and r in range and keeps only the cells that pass IsPointOnGrid, which
        // also applies the S bound from Dimensions.z.
        for (int q = -Dimensions.x; q <= Dimensions.x; q++)
        {
            for (int r = -Dimensions.y; r <= Dimensions.y; r++)
            {
                var coord = new HexCoord(q, r);
                if (IsPointOnGrid(coord))
                {
                    yield return coord;
                }
            }
        }
    }
    
    public void DrawGizmos(List<HexCoord> highlights = null)
    {
        var coordinates = new List<HexCoord>();
        for (int q = -Dimensions.x; q <= Dimensions.x; q++)
        {
            for (int r = -Dimensions.y; r <= Dimensions.y; r++)
            {
                var coord = new HexCoord(q, r);
                if (IsPointOnGrid(coord))
                {
                    coordinates.Add(coord);
                }
            }
        }

        foreach (var coordinate in coordinates)
        {
            Gizmos.color = highlights != null && highlights.Contains(coordinate)
                ? Color.green
                : Color.red;
            // Squares are drawn at 95 percent of the cell size, which leaves a small gap between
            // neighbouring cells.
            Gizmos.DrawWireCube(HexCoordToWorld(coordinate), Vector2.one * CellSize * 0.95f);
        }
    }
}
