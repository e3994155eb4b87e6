/*
 * Follows the player horizontally with a deadzone: the camera moves only when the player is more
 * than _deadzoneX away, and then it sits exactly at that distance, e.g. camera 0, deadzone 3,
 * player 5 gives camera 2; Y and Z are unchanged.
 */
using UnityEngine;

public class GameplayCamera : MonoBehaviour
{
    [SerializeField] private float _deadzoneX = 3f;

    private void LateUpdate() {
        var playerPosition = LevelManager.Current.PlayerPosition;

        if (playerPosition.x < transform.position.x - _deadzoneX) {
            var cameraPosition = transform.position;
            cameraPosition.x = playerPosition.x + _deadzoneX;
            transform.position = cameraPosition;
        } else if (playerPosition.x > transform.position.x + _deadzoneX) {
            var cameraPosition = transform.position;
            cameraPosition.x = playerPosition.x - _deadzoneX;
            transform.position = cameraPosition;
        }
    }
}
