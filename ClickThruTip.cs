/*
 * Removes its GUITexture overlay object when a left click is released over it, but only once a
 * second has passed since Start.
 */
using UnityEngine;
using System.Collections;
[RequireComponent(typeof(GUITexture))]
public class ClickThruTip : MonoBehaviour {
	private bool waited;
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(waiter());
	}
	
	IEnumerator waiter()
	{
		waited = false;
		yield return new WaitForSeconds(1);
		waited = true;
	}
		
	void OnGUI () 
	{
		if(Input.GetMouseButtonUp(0) && guiTexture.HitTest(Input.mousePosition) && waited)
		{
			Destroy(gameObject);
		}
	}
}
