/*
 * Takes over the level camera while a chassie-layer collider is inside this box trigger, placing
 * the camera at CamOverridePos with its own field of view. It hands the camera back when the car
 * leaves or, for ByZone, when the level's zone moves past zoneID. The trigger callbacks only
 * record a status, and Update acts on it once the camera object has been found and the level has
 * started.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class TriggerCamSwitch : MonoBehaviour {
	public Condition condition;
	public int zoneID;
	
	public float OverrideFov = 60;
	public Transform CamOverridePos;
	
	public bool enableNearPoint;
	public Transform NearPoint;
	public Transform NearPointCamPos;
	public NearPointLockZone NearPointLock;
	public float Farest = 10;
	
 	private Status status;
	private bool isEnabled;
	private bool cameraConnected;
	private float swipe;
	
	private CameraController cc;
	private LevelController lc;
	
	public enum Condition
	{
		NoConditions,
		ByZone
	}
	
	private enum Status
	{
		NoContact,
		Entered,
		Leaved
	}
	
	void Start () 
	{
		lc = GameObject.Find("_logic").GetComponent<LevelController>();
		if(!enableNearPoint)
		{
			// With the near point off these helpers are removed, and Update reads them only when
			// enableNearPoint is set.
			Destroy(NearPoint.gameObject);
			Destroy(NearPointCamPos.gameObject);
			Destroy(NearPointLock.gameObject);
		}
		StartCoroutine(findCam());
	}
	
	IEnumerator findCam()
	{
		while(!GameObject.Find("camera"))
			yield return new WaitForEndOfFrame();
		
		cc= GameObject.Find("camera").GetComponent<CameraController>();			
		cameraConnected = true;
	}
	
	void Update () 
	{
		// switchToStatic is shared by all triggers, so only one trigger can take the camera at a
		// time, and only the trigger that took it (isEnabled) gives it back.
		if(status == Status.Entered && cameraConnected && lc.levelHasStarted && !cc.switchToStatic)
		{
		  	if(condition == Condition.NoConditions)
			{
				cc.switchToStatic = isEnabled = true;
				cc.transform.position = CamOverridePos.position;
				cc.overrideFov(OverrideFov);
			}
			else
			{
				// ByZone triggers take the camera only while the level's zone equals zoneID.
				if(zoneID == lc.zoneID)
				{
  					cc.switchToStatic = isEnabled = true;
					cc.transform.position = CamOverridePos.position;
					cc.overrideFov(OverrideFov);
				}
			}
		}
		else if(status == Status.Leaved || (condition == Condition.ByZone && zoneID < lc.zoneID))
		{
			if(cameraConnected && lc.levelHasStarted && isEnabled)
			{
				cc.switchToStatic = isEnabled = false;
				cc.applySettings(false);
			}		 
		}
		
		if(isEnabled && enableNearPoint && !NearPointLock.isLocked)
		{
 			// Example: with Farest 10 and the target 4 units from NearPoint, swipe is 0.6 and the
 			// camera sits 60 percent of the way toward NearPointCamPos; beyond Farest swipe turns
 			// negative and Lerp clamps the camera to CamOverridePos.
 			swipe = 1f-(Vector3.Distance(cc.camTarget.position, NearPoint.position) / Farest);
			cc.transform.position = Vector3.Lerp(CamOverridePos.position, NearPointCamPos.position, swipe);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(status != Status.Entered && other.collider.gameObject.layer == LayerMask.NameToLayer("chassie"))
		{
			status = Status.Entered;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(status != Status.Leaved && other.collider.gameObject.layer == LayerMask.NameToLayer("chassie"))
		{		
			status = Status.Leaved;
		}
	}
}
