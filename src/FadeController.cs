using UnityEngine;

// The black fader over the screen (fadeGo's sprite). A fade runs on real time, as it may start while the game is
// paused. The second argument is the opacity the fade starts from; a negative one starts from the current opacity.
public class FadeController : MonoBehaviour {
	public GameObject fadeGo;

	float fromAlpha;
	float toAlpha;
	float duration;
	float startTime = -1f;

	// Uncovers the screen over the given seconds.
	public void StartFadeIn(float seconds, float startAlpha) {
		StartFade(seconds, startAlpha, 0f);
	}

	// Covers the screen over the given seconds; 0 covers it at once.
	public void StartFadeOut(float seconds, float startAlpha) {
		StartFade(seconds, startAlpha, 1f);
	}

	void StartFade(float seconds, float startAlpha, float endAlpha) {
		SpriteRenderer fader = fadeGo.GetComponent<SpriteRenderer>();
		fromAlpha = startAlpha < 0f ? fader.color.a : startAlpha;
		toAlpha = endAlpha;
		duration = seconds;
		startTime = Time.realtimeSinceStartup;
		Update();
	}

	void Update() {
		if(startTime < 0f)
			return;
		float t = duration > 0f ? (Time.realtimeSinceStartup - startTime) / duration : 1f;
		SpriteRenderer fader = fadeGo.GetComponent<SpriteRenderer>();
		Color c = fader.color;
		c.a = Mathf.Lerp(fromAlpha, toAlpha, t);
		fader.color = c;
		if(t >= 1f)
			startTime = -1f;
	}
}
