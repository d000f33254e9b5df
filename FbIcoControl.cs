using UnityEngine;

/// <summary>
/// Empty component; it attaches no behaviour.
/// </summary>
public class FbIcoControl : MonoBehaviour
{   

	// Use this for initialization
	void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}
}
