using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tile of the upgrade board; its highlight image shows where a dragged card may go.
/// </summary>
public class BoardHighlight : MonoBehaviour
{
    [SerializeField] private Image _highlight;

    public void Highlight()
    {
        _highlight.enabled = true;
    }

    public void Dehighlight()
    {
        _highlight.enabled = false;
    }
}
