/*
 * Provides frame-time counting helpers: Timer counts a duration down by explicit steps, while
 * MathEx moves a float by Time.deltaTime or Time.fixedDeltaTime, clamps it at a bound and reports
 * when that bound is reached.
 */
using UnityEngine;

public class Timer
{
	float t;
	public Timer(float dur)
	{
		t = dur;
	}
	
	public bool Step (float dt)
	{
		t-=dt;
		// Returns true only once the time goes below zero; a 1.0 timer stepped by 0.5 first
		// returns true on the third step.
		return t < 0;
	}
}

public static class MathEx
{
	public static bool CountDown(ref float timer)
	{
		// Clamping at zero makes the equality test exact, and the method keeps returning true on
		// every call after expiry.
		timer = Mathf.Max(0, timer - Time.deltaTime);
		return timer == 0;
	}
	
	public static bool CountDownFixed(ref float timer)
	{
		timer = Mathf.Max(0, timer - Time.fixedDeltaTime);
		return timer == 0;
	}
	
	public static bool CountUpTo(ref float timer, float max)
	{
		timer = Mathf.Min(max, timer + Time.deltaTime);
		return timer == max;
	}
	
	public static bool CountUpFixed(ref float timer, float max)
	{
		timer = Mathf.Min(max, timer + Time.fixedDeltaTime);
		return timer == max;
	}

	
	/// <summary>
	/// Moves toward value from either side and never overshoots it.
	/// </summary>
	public static bool CountToward(ref float timer, float value)
	{
		if (value - timer < 0)
		{
			timer = Mathf.Max(value, timer - Time.deltaTime);
		}
		else
		{
			timer = Mathf.Min(value, timer + Time.deltaTime);
		}
		return timer == value;
	}
	
	/// <summary>
	/// Here speed is in units per second.
	/// </summary>
	public static float LinearChange (float currentValue, float desiredValue, float speed )
	{
		if (desiredValue - currentValue < 0)
		{
			currentValue = Mathf.Max(desiredValue, currentValue - Time.deltaTime * speed);
		}
		else
		{
			currentValue = Mathf.Min(desiredValue, currentValue + Time.deltaTime * speed);
		}
		return currentValue;
	}
		
	/// <summary>
	/// Zeroes the vertical component of the copy that is returned.
	/// </summary>
	public static Vector3 Flatten (this Vector3 input)
	{
		input.y = 0;
		return input;
	}  
}
