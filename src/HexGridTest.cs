/*
 * Builds a fixed 5 by 4 by 5 grid with unit cells at the origin and logs how many cells pass
 * IsPointOnGrid. Each frame it maps the mouse to the hex cell under it, and gizmos draw that cell
 * highlighted.
 */
using System;
using System.Collections.Generic;
using Settworks.Hexagons;
using UnityEngine;

public class HexGridTest : MonoBehaviour
{
    [SerializeField] private Camera _camera;
    
    private HexGrid _grid;
    HexCoord _highlight = HexCoord.zero;
    private void Start()
    {
        _grid = new HexGrid(new Vector3Int(5, 4, 5), new Vector3(0f, 0f), 1f);
        var coordinates = new List<HexCoord>();
        for (int q = -_grid.Dimensions.x; q <= _grid.Dimensions.x; q++)
        {
            for (int r = -_grid.Dimensions.y; r <= _grid.Dimensions.y; r++)
            {
                var coord = new HexCoord(q, r);
                if (_grid.IsPointOnGrid(coord))
                {
                    coordinates.Add(coord);
                }
            }
        }

        Debug.Log(coordinates.Count);
    }
    
    void Update()
    {
        // The z of 10 sets the depth in front of the camera used for the conversion. z is then
        // zeroed so the point lies on the grid plane.
        var mouseWorld = _camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f));
        mouseWorld.z = 0f;
        var hexCoord = _grid.WorldToHexCoord(mouseWorld);
        _highlight = hexCoord;
        
        Debug.DrawLine(_camera.transform.position, mouseWorld, Color.red);
        Debug.DrawLine(_camera.transform.position, hexCoord.Position(), Color.red);
    }
    
    private void OnDrawGizmos()
    {
        // _grid is only built in Start, so gizmo drawing outside play mode has no grid to draw.
        if (_grid == null)
            return;

        _grid.DrawGizmos(new List<HexCoord>{ _highlight });
    }
}
