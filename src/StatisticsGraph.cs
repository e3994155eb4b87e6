/*
 * Draws one line per chip from the run's logged damage. Each time step maps to x and each damage
 * value to y, inside a box of size _dimensions centred on this transform. GenerateGraph destroys
 * the previous lines, builds a point list per chip, then clones the template LineRenderer for each
 * list. White-listed chips get their own colour and draw above the rest, which use the inactive
 * colour. The graph is rebuilt on every enable.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticsGraph : MonoBehaviour
{
    public List<Color> Colors => _colors;

    public RenderTexture RenderTexture => _renderTexture;

    [SerializeField]
    private LineRenderer _lineRenderer;

    [SerializeField]
    private List<Color> _colors;

    [SerializeField]
    private Vector3 _dimensions;

    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private RenderTexture _renderTexture;

    [SerializeField]
    private Color _inactiveColor;

    private List<LineRenderer> _lines = new List<LineRenderer>();

    private void OnEnable()
    {
        GenerateGraph();
        _lineRenderer.SetActiveIfExists(active: false);
    }

    public void Update()
    {
    }

    public void GenerateGraph()
    {
        GenerateGraph(RunProfile.Current.StatisticsProfile.UsedChipTemplates);
    }

    public void GenerateGraph(List<ChipTemplate> whiteList)
    {
        StatisticsProfile statisticsProfile = RunProfile.Current.StatisticsProfile;
        foreach (LineRenderer line in _lines)
        {
            Object.Destroy(line.gameObject);
        }
        _lines.Clear();
        _camera.SetActiveIfExists(active: true);
        // The box's minimum corner; every point is an offset from here.
        Vector3 origin = base.transform.position - _dimensions * 0.5f;
        Dictionary<ChipTemplate, List<Vector3>> linePoints = new Dictionary<ChipTemplate, List<Vector3>>();
        foreach (KeyValuePair<int, Dictionary<ChipTemplate, int>> loggedDamage in statisticsProfile.LoggedDamage)
        {
            // The step equal to MaximumTimeSteps is skipped, so plotted steps run from 0 to
            // MaximumTimeSteps - 1 and x stays within 0 to _dimensions.x.
            if (loggedDamage.Key == statisticsProfile.MaximumTimeSteps)
            {
                continue;
            }
            foreach (KeyValuePair<ChipTemplate, int> chipDamage in loggedDamage.Value)
            {
                Vector3 point = new Vector3(0f, 0f, 0f);
                if (statisticsProfile.MaximumTimeSteps >= 2)
                {
                    // x = step / (MaximumTimeSteps - 1) * width; step 2 of 5 steps with width 10
                    // gives 5. With fewer than 2 steps x stays 0, avoiding a division by zero.
                    point.x = (float)loggedDamage.Key / (statisticsProfile.MaximumTimeSteps - 1) * _dimensions.x;
                }
                if (!linePoints.ContainsKey(chipDamage.Key))
                {
                    // A chip's line starts at its first nonzero value; earlier zero entries add no
                    // points.
                    if (chipDamage.Value == 0)
                    {
                        continue;
                    }
                    linePoints[chipDamage.Key] = new List<Vector3>();
                    // A line first seen after step 0 gets a zero-damage point at the previous step
                    // so it rises from the baseline; for step 1 that point is the origin itself.
                    if (loggedDamage.Key == 1)
                    {
                        linePoints[chipDamage.Key].Add(origin);
                    }
                    else if (loggedDamage.Key > 1)
                    {
                        float previousX = ((float)loggedDamage.Key - 1f) / (statisticsProfile.MaximumTimeSteps - 1) * _dimensions.x;
                        linePoints[chipDamage.Key].Add(origin + new Vector3(previousX, 0f, 0f));
                    }
                }
                if (statisticsProfile.MaximumTimeSteps != 0)
                {
                    // y = damage / MaximumDamage * height; 50 of 200 with height 4 gives 1.
                    point.y = (float)chipDamage.Value / statisticsProfile.MaximumDamage * _dimensions.y;
                }
                linePoints[chipDamage.Key].Add(origin + point);
            }
        }
        foreach (KeyValuePair<ChipTemplate, List<Vector3>> chipPoints in linePoints)
        {
            LineRenderer lineRenderer = Object.Instantiate(_lineRenderer, base.transform);
            lineRenderer.positionCount = linePoints[chipPoints.Key].Count;
            lineRenderer.SetPositions(linePoints[chipPoints.Key].ToArray());
            // Colours and sorting are set only when _colors is assigned; otherwise clones keep the
            // template's settings.
            if (_colors != null)
            {
                if (!whiteList.Contains(chipPoints.Key))
                {
                    lineRenderer.startColor = _inactiveColor;
                    lineRenderer.endColor = _inactiveColor;
                    lineRenderer.sortingOrder = 0;
                }
                else
                {
                    Color color = chipPoints.Key.GraphColor;
                    // The chip's graph colour is converted to linear space before it is applied to
                    // the line.
                    color = color.linear;
                    lineRenderer.startColor = color;
                    lineRenderer.endColor = color;
                    lineRenderer.sortingOrder = 1;
                }
            }
            _lines.Add(lineRenderer);
            // OnEnable deactivates the template after generating, so later clones would start
            // inactive; each one is activated here.
            lineRenderer.gameObject.SetActive(value: true);
        }
    }
}
