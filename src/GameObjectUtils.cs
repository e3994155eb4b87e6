using UnityEngine;

public static class GameObjectUtils
{
    /// <summary>
    /// Does nothing for a missing or destroyed object.
    /// </summary>
    public static void SetActiveIfExists(this GameObject gameObject, bool active)
    {
        if (gameObject != null)
        {
            gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Switches the component's whole GameObject, not just the component.
    /// </summary>
    public static void SetActiveIfExists(this Component component, bool active)
    {
        if (component != null)
        {
            component.gameObject.SetActive(active);
        }
    }
}
