/*
 * Damages the player each frame while the player's position lies inside this object's box
 * collider, and skips the damage when no player exists.
 */
using UnityEngine;

public class PlayerDamageArea : MonoBehaviour {
    [SerializeField] private BoxCollider2D _collider;

    private void Update() {
        Vector2 playerPosition = LevelManager.Current.PlayerPosition;

        if (_collider.OverlapPoint(playerPosition)) {
            PlayerController player = LevelManager.Current.Player;
            if (player != null) {
                player.TryTakeDamage();
            }
        }
    }
}
