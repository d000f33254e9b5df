/*
 * Maps floats between the Min..Max interval and 0..1 or -1..1 scales, clamping out-of-range input,
 * and tests whether values fall inside.
 */
using UnityEngine;

[System.Serializable]
public struct Range
{
	public float Min;
	public float Max;

	public float GetRangeValue(float ratio)
	{
		if (ratio <= 0f)
			return this.Min;
		if (ratio >= 1f)
			return this.Max;
		// Example: Min 2, Max 6, ratio 0.25 gives 2 + 4 * 0.25 = 3.
		return this.Min + (this.Max - this.Min) * Mathf.Max(0f, Mathf.Min(1f, ratio));
	}

	public float Convert01(float value)
	{
		if (value <= Min)
			return 0f;
		if (value >= Max)
			return 1f;
		return (value - Min) / Size;
	}

	public float ConvertMinus1(float value)
	{
		if (value <= Min)
			return -1f;
		if (value >= Max)
			return 1f;
		// Center maps to 0; with Min 2 and Max 6, value 5 gives (5 - 4) / 2 = 0.5.
		return (value - Center) / SizeHalf;
	}

	public float ConvertSymMinus1(float value)
	{
		if (value <= Min)
			return -1f;
		if (value >= Max)
			return 1f;
		// Zero maps to 0 because Center is not subtracted; with Min -4 and Max 4, value 2 gives
		// 0.5.
		return value * 2 / Size;
	}

	public bool InsideIncl(float value)
	{
		return Min <= value && Max >= value;
	}

	public bool InsideExcl(float value)
	{
		return Min < value && Max > value;
	}

	public float Size { get { return Max - Min; } }
	public float SizeHalf { get { return Size * 0.5f; } }
	public float Center { get { return SizeHalf + Min; } }
}
