/*
 * Runs a timed intro. After the first frame and three more seconds it hides the text and fades the
 * canvas group out over 0.25 s, then loads the configured scene through the loading screen.
 */
using UnityEngine;
using System.Collections;

public class FadeOutIntro : MonoBehaviour
{
	[SerializeField] private string _levelSelectScene = "Title";

	[SerializeField] private CanvasGroup _canvasGroup;

	[SerializeField] private GameObject _text;

	private void Start()
	{
		StartCoroutine(Sequence());
	}

	private IEnumerator Sequence()
	{
		yield return new WaitForEndOfFrame();

		yield return new WaitForSeconds(3);

        _text.SetActiveIfExists(false);

		DG.Tweening.DOTweenModuleUI.DOFade(_canvasGroup, 0, 0.25f);
		// Input stops being blocked at once, while the fade is still running.
		_canvasGroup.blocksRaycasts = false;

		yield return new WaitForSeconds(0.25f);

		LoadingScreen.Instance.LoadScene(_levelSelectScene);
	}
}
