/*
 * Logs the request and asks the application to quit; in the Unity editor Application.Quit has no
 * effect, so only the log shows.
 */
using UnityEngine;

public class QuitGameUI : MonoBehaviour
{
    public void Bye()
    {
        Debug.Log("Application.Quit()");
        Application.Quit();
    }
}
