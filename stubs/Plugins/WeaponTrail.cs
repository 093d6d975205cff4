// Stands in for the WeaponTrail ribbon renderer the trail controllers drive: it keeps the trail's
// timing (its length in seconds, tweened towards a target, faded out to zero, and the times of the
// sections still inside it) and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
	public float time = 2f;

	private float timeToTweenTo;
	private float tweenSpeed = 1f;
	private readonly List<float> sectionTimes = new List<float>();

	public void SetTime(float trailTime, float timeToTweenTo, float tweenSpeed)
	{
		time = trailTime;
		this.timeToTweenTo = timeToTweenTo;
		this.tweenSpeed = tweenSpeed;
	}

	// The fade-in only shapes the ribbon's alpha, which is not drawn here.
	public void StartTrail(float timeToTweenTo, float fadeInTime)
	{
		this.timeToTweenTo = timeToTweenTo;
		ClearTrail();
	}

	public void FadeOut(float fadeTime)
	{
		timeToTweenTo = 0f;
		tweenSpeed = fadeTime > 0f ? time / fadeTime : float.MaxValue;
	}

	public void Itterate(float itterateTime)
	{
		sectionTimes.Add(itterateTime);
		while (sectionTimes.Count > 0 && sectionTimes[0] < itterateTime - time)
			sectionTimes.RemoveAt(0);
	}

	public void UpdateTrail(float currentTime, float deltaTime)
	{
		float step = tweenSpeed * deltaTime;
		if (Mathf.Abs(timeToTweenTo - time) <= step)
			time = timeToTweenTo;
		else
			time += time < timeToTweenTo ? step : -step;
	}

	public void ClearTrail()
	{
		sectionTimes.Clear();
	}
}
