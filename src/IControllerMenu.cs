/*
 * Contract for items a ControllerMenuController can enter, exit and press, exposing item and
 * cursor positions.
 */
using UnityEngine;

public interface IControllerMenu {
	void IControllerMenuEnter(ControllerMenuController system);
	void IControllerMenuExit(ControllerMenuController system);
	void IControllerMenuPress(ControllerMenuController system);
	Vector2 Position();
	Vector2 CursorPosition();
}
