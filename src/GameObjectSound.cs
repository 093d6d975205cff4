/*
 * Plays a named sound once after a delay that starts counting when OnLevelStarted runs. The sound
 * is either attached to this object with 3D distance, volume and rolloff settings, or played flat.
 * A flat sound is stopped by name when the object is destroyed.
 */
using UnityEngine;

public class GameObjectSound : MonoBehaviour {

	public string sndName;
	public float snd3dMinDistance;
	public bool loop = true;
	public bool is3D = true;
	public float snd3dMaxDistance = 35.0f;
	public float snd3dVolume = 1.0F;
	public AudioRolloffMode snd3dAudioRolloffMode = AudioRolloffMode.Linear;

	public float startdelay;
	/// <summary>
	/// A negative value means no countdown is pending, so Update does nothing until OnLevelStarted
	/// sets it.
	/// </summary>
	private float delay = -1.0f;
	
	private void PlaySnd()
	{
		if (this.is3D)
		{
			var snd = AudioManager.Instance.Play3DSound(gameObject, this.sndName, this.loop);
            AudioManager.Instance.Setup3DSound(snd, this.snd3dMinDistance, this.snd3dMaxDistance, this.snd3dVolume, this.snd3dAudioRolloffMode);
		}
		else
		{   
			AudioManager.Instance.PlaySound(this.sndName, 1.0f, this.loop);
		}
	}

	void OnLevelStarted()
	{
		this.delay = this.startdelay;
	}

	// Update is called once per frame
	void Update () 
	{
		if (this.delay >= 0.0f)
		{
			this.delay -= TimeManager.GetDeltaTime;
			// The sound fires once, on the frame the countdown drops below zero; with startdelay 0
			// that is the first Update.
			if (this.delay < 0.0f)
			{
				this.PlaySnd();
			}
		}
	}

	void OnDestroy()
	{
		// Only flat sounds are stopped here, by name.
		if (!this.is3D)
		{
			AudioManager.Instance.StopSound(this.sndName);
		}

	}
}
