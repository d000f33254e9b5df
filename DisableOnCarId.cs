/*
 * Destroys its game object at startup when the loaded car's name exactly matches any entry in
 * CarNames.
 */
using UnityEngine;

public class DisableOnCarId : MonoBehaviour {
	public string[] CarNames;
	
	// Use this for initialization
	void Start () 
	{
		bool disable = false;
		// LoadCar is one-based here.
		string car = GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name;
		for(int i = 0; i < CarNames.Length; i++)
		{
			if(CarNames[i] == car)
			{
				disable = true;
				break;
			}
		}
		
		if(disable)
		{
			Destroy(gameObject);
		}
	}
}
