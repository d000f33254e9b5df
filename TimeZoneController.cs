/*
 * Marks a spot that shows its zone object once the level's zone counter reaches minZoneId. When
 * the car comes within 1.5 units, it resets the sector timer to givenTime. waitForPlayer polls
 * every frame until the car object exists. The marker destroys itself when the sector timer fails
 * or the zone counter passes connectToZone.
 */
using UnityEngine;
using System.Collections;

public class TimeZoneController : MonoBehaviour {
	public GameObject zone;
	public float givenTime = 10f;
	public int minZoneId;
	public int connectToZone = 20;
	
	private LevelController levelControl;
	private Transform myTransform;
	private Transform target;
	private bool playerIdentified;
	private bool setSectorDeter;
	
	void Start()
	{
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		myTransform = transform;
		StartCoroutine(waitForPlayer());
	}
	
	IEnumerator waitForPlayer()
	{
		while(!GameObject.Find("Car"))
			yield return new WaitForEndOfFrame();
		
		target = GameObject.Find("Car").transform;
		playerIdentified = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(levelControl.sectorTimer.failed)
			Destroy(gameObject);
		
		zone.SetActive(levelControl.zoneID >= minZoneId);
		
		if(zone.activeSelf && playerIdentified && Vector3.Distance(target.position, myTransform.position) < 1.5f)
		{
			// The zone sound plays only when this marker turns the timer on, not while the timer
			// is already running.
			if(!levelControl.sectorTimer.enabled)
			{
				levelControl.sectorTimer.enabled = true;
				GameObject.Find("audio_env").GetComponent<AudioEnvironment>().playIndirect("zoneTime");
			}
			
			if(levelControl.sectorTimer.current != givenTime)
			{
				levelControl.sectorTimer.total = givenTime;
				levelControl.sectorTimeOffset();
				
				// deterSectorTimer runs at most once per marker, while the total and the offset
				// are applied again whenever current differs from givenTime.
				if(!setSectorDeter)
					levelControl.deterSectorTimer();
				setSectorDeter = true;
			}			
		}
		
		if(levelControl.zoneID > connectToZone)
			Destroy(gameObject);
	}
}
