/*
 * Requires a GUIText on its object; its Update does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class LogConsole : MonoBehaviour {
	void Update() {}
}
