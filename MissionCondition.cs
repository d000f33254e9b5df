/*
 * Plain data: a life count and three time values, each defaulting to zero.
 */
using UnityEngine;

public class MissionCondition {
	public int Lifes = 0;
	public float TimePerfect = 0f;
	public float TimeGold = 0f;
	public float TimeLimit = 0f;
}
