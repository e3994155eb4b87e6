/*
 * Turns and places a camera rig by the focus object's x and the stage timer. Yaw completes one
 * full turn each time the focus moves WrapX along x. Tilt and local offset blend from their start
 * to end values as WaveManager stage time goes from 0 to _transitionTime seconds, then hold. Debug
 * builds let Z and X step the field of view.
 */
using UnityEngine;

public class LibraryRotateCamera : MonoBehaviour
{
    [SerializeField] private float _transitionTime = 1080;

    [SerializeField] private bool _handleRotation;
    [SerializeField] private Transform _focusTransform;
    [SerializeField] private float _rotationOffset;
    [SerializeField] private float _startTiltOffset;
    [SerializeField] private float _endingTiltOffset;

    [Space]
    [SerializeField] private bool _handleheight;
    [SerializeField] private Vector3 _startOffset;
    [SerializeField] private Vector3 _endingOffset;

    [Space]
    [SerializeField] private Camera _camera;
    
    

    private float _distanceForFullLoop;
    private float _xRotation;
    public void Start()
    {
        // Read once, so later changes to WrapX do not alter the turn rate.
        _distanceForFullLoop = LevelManager.Current.WrapX;
        _xRotation = transform.rotation.x;
    }

    public void Update()
    {
        if (Debug.isDebugBuild)
        {
            if(Input.GetKeyUp(KeyCode.Z))
            {
                _camera.fieldOfView -= 1;
                Debug.Log($"3d camera FOV changed to {Mathf.RoundToInt(_camera.fieldOfView)}");
                return;
            }

            if(Input.GetKeyUp(KeyCode.X))
            {
                _camera.fieldOfView += 1;
                Debug.Log($"3d camera FOV changed to {Mathf.RoundToInt(_camera.fieldOfView)}");
            }
        }
    }

    /// <summary>
    /// LateUpdate runs after other Updates, so the rig uses this frame's focus position.
    /// </summary>
    private void LateUpdate()
    {
        if (_handleRotation)
            HandleRotation();

        if (_handleheight)
            HandlePosition();
    }

    private void HandleRotation()
    {
        // With WrapX 200, focus x 50 gives ratio 0.25, a 90° yaw plus the offset.
        float ratio = _focusTransform.transform.position.x / (_distanceForFullLoop);
        float rotation = 360f * ratio;
        rotation += _rotationOffset;

        // With the default 1080, tilt is halfway between its two values at 540 s.
        ratio = Mathf.Clamp01(WaveManager.Instance.StageTime / (_transitionTime));
        transform.rotation = Quaternion.Euler(Mathf.Lerp(_startTiltOffset, _endingTiltOffset, ratio), rotation, 0);
    }

    private void HandlePosition()
    {
        float ratio = Mathf.Clamp01(WaveManager.Instance.StageTime / (_transitionTime));
        transform.localPosition = Vector3.Lerp(_startOffset, _endingOffset, ratio);
    }
}
