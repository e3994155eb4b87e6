/*
 * Plays a short trailer animation when Space is pressed. It fades a dark overlay in, slides the
 * image back from its offset start to its placed position, then shows the logo with a punch scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class TrailerSequence : MonoBehaviour
{
	[SerializeField] private Image _fade;
	[SerializeField] private Image _patchy;
	[SerializeField] private Vector2 _patchyStartingOffset;
	private Vector2 _patchyStartingPosition;
	[SerializeField] private Image _logo;

	private void Start()
	{
		_fade.color = Color.clear;
		
		// The placed position is stored before the offset is applied, so RunSequence can tween
		// back to it.
		_patchyStartingPosition = _patchy.transform.position;
		_patchy.transform.Translate(_patchyStartingOffset);

		_logo.SetActiveIfExists(false);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			// Each press starts another coroutine, so repeated presses run overlapping sequences.
			StartCoroutine(RunSequence());
		}
	}

	private IEnumerator RunSequence()
	{
		yield return new WaitForEndOfFrame();

		_fade.DOColor(new Color(0, 0, 0, 0.65f), 1);
		yield return new WaitForSeconds(0.65f);

		_patchy.transform.DOMove(_patchyStartingPosition, 0.75f).SetEase(Ease.OutCirc);
		yield return new WaitForSeconds(0.65f);

		_logo.SetActiveIfExists(true);
		_logo.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10, 1);
	}
}
