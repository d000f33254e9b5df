/*
 * Destroys its game object at startup when the global quality is at or below the level chosen in
 * the inspector.
 */
using UnityEngine;

public class DisableAtQualityState : MonoBehaviour {
	public DisableAtQuality disableAtQuality;
	private int qualityTreshold;

	public enum DisableAtQuality
	{
		Never,
		Low,
		Normal,
		High
	}

	// Use this for initialization
	void Start () 
	{
		switch (disableAtQuality)
		{
			case DisableAtQuality.Low:
				// Low gives 0, so only quality 0 removes the object.
				qualityTreshold = 0;
				break;
			case DisableAtQuality.Normal:
				qualityTreshold = 1;
				break;
			case DisableAtQuality.High:
				qualityTreshold = 2;
				break;
			case DisableAtQuality.Never:
				// With -1, any quality of zero or above keeps the object.
				qualityTreshold = -1;
				break;
		}

		if(GlobalInit.Setting.Quality <= qualityTreshold)
		{
			Debug.Log ("[DisableAtQualityState]: '" + name + "' destoryed due quality '" + disableAtQuality + "'");
			Destroy(gameObject);
		}
	}
}
