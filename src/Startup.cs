/*
 * Keeps its game object alive across scene loads and syncs rendering to every vertical blank.
 */
using UnityEngine;

public class Startup : MonoBehaviour
{
	public void Start()
	{
		Debug.Log("One-time start-up script");
		Object.DontDestroyOnLoad(base.gameObject);
		QualitySettings.vSyncCount = 1;
	}
}
