/*
 * Holds a car entry's name, flags, required star count and two mission-condition arrays.
 */
using UnityEngine;

public class CarState {
	
	public string Name;
	public bool CommingSoon = false;
	
	public int requiredStars = 0;
	public MissionCondition[] MissionConditions;
	public MissionCondition[] MissionEasyConditions;
}
