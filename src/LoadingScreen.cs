/*
 * Persistent singleton that covers scene changes with a fade. LoadScene starts a coroutine that
 * fades the canvas in and waits _transitionTime. It then loads the scene asynchronously while
 * filling the optional loading bar, and fades out. _isTransitioning rejects a second load while
 * one is running. A duplicate instance destroys itself in Start, so the first one survives scene
 * loads.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private float _transitionTime = 0.25f;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private Image _loadingBar;

    [SerializeField]
    private GameObject _loadingInfo;

    public static LoadingScreen Instance;

    private bool _isTransitioning;

    private void Start()
    {
        // The screen starts fully transparent and lets clicks through until a transition begins.
        _canvasGroup.alpha = 0f;
        _canvasGroup.SetActiveIfExists(active: true);
        _canvasGroup.blocksRaycasts = false;

        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void LoadScene(string sceneName)
    {
        if (_isTransitioning)
        {
            Debug.LogWarning("Trying to load two scenes at once. Don't do this");
        }
        else
        {
            StartCoroutine(WaitForTransition(sceneName));
        }
    }

    private IEnumerator WaitForTransition(string sceneName)
    {
        _isTransitioning = true;
        _loadingInfo.SetActiveIfExists(active: false);
        if (_loadingBar != null)
        {
            _loadingBar.fillAmount = 0f;
        }
        PlayIntoAnimation();
        yield return new WaitForSeconds(_transitionTime);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        _loadingInfo.SetActiveIfExists(active: true);
        while (!asyncLoad.isDone)
        {
            if (_loadingBar != null)
            {
                // Unity reports async load progress only up to 0.9 before scene activation, so
                // dividing by 0.9 maps that range to a full bar; progress 0.45 gives fill 0.5.
                _loadingBar.fillAmount = asyncLoad.progress / 0.9f;
            }
            yield return new WaitForEndOfFrame();
        }
        _loadingInfo.SetActiveIfExists(active: false);
        PlayExitAnimation();
        _isTransitioning = false;
    }

    private void PlayIntoAnimation()
    {
        // The fade is 0.05 s shorter than the wait before loading, so it completes first; blocking
        // raycasts stops input during the transition.
        _canvasGroup.DOFade(1f, _transitionTime - 0.05f);
        _canvasGroup.blocksRaycasts = true;
    }

    private void PlayExitAnimation()
    {
        // Stops a fade-in that may still be running so it cannot fight the fade-out.
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(0f, _transitionTime - 0.05f);
        _canvasGroup.blocksRaycasts = false;
    }
}
