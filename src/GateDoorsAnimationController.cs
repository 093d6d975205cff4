/*
 * Drives a gate's Open and Close clips and their sounds. While the Open clip runs, it can halt the
 * main camera's step movement and restore it once the clip finishes. OnLevelStarted must find the
 * camera before Open when stopPlayer is set.
 */
using UnityEngine;

public class GateDoorsAnimationController : MonoBehaviour {

    bool playing;
    GameObject playerRef;
	public bool stopPlayer = true;
	public string openSndName = "GardenDoorOpen";
	public string closeSndName = string.Empty;

	void Awake() {
        playing = false;
        // Speed 0 at time 0, then Sample, poses the gate at the Open clip's first frame without
        // playing it.
        animation["Open"].normalizedTime = 0.0f;
        animation["Open"].speed = 0.0f;
        animation.Sample();
 	}

    void Open()
    {
        animation["Open"].speed = 1.0f;
        animation.Play("Open");
        playing = true;
		AudioManager.Instance.Play3DSound(gameObject,this.openSndName,false);
		if (this.stopPlayer)
		{
			playerRef.GetComponent<CameraStepMovementController>().OnChangeCameraStepSpeed(0.0f,false);
		}


    }

    void Close()
    {
		animation["Close"].speed = 1.0f;
        animation.Play("Close");
		// The close sound is optional; an empty name plays nothing.
		if (closeSndName.Length > 0){
			AudioManager.Instance.Play3DSound(gameObject,this.closeSndName,false);
		}
    }

    void Update()
    {
        // A normalizedTime of 1 marks the Open clip's end, so camera speed is restored once per
        // Open.
        if (playing && animation["Open"].normalizedTime >= 1)
        {
            playing = false;
			if (this.stopPlayer)
			{
				playerRef.GetComponent<CameraStepMovementController>().OnChangeCameraStepSpeed(1.0f,false);
			}
        }
    }

    void OnLevelStarted()
    {
        playerRef = GameObject.FindGameObjectWithTag("MainCamera");
    }
}
