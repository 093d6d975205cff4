/*
 * Moves the camera through an ordered list of step objects and adds a shake offset on top.
 * OnLevelStarted collects and sorts the steps and snaps to the first, and OnStartGameplay enables
 * movement and starts the first leg. GoToNextStep picks a leg's duration and easing from the two
 * steps' StepMovementDescr. UpdateMovement eases a wanted pose along the leg and smooths the
 * transform toward it. On arrival the camera chains into the next leg, waits for permission
 * through CanGoToNextStep, or starts the level end timer after the last step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraStepMovementController : MonoBehaviour {

	public class ShakeData {
		/// <summary>
		/// Shake start time; the shake ends at time plus duration.
		/// </summary>
		public float time;
		public float duration;
		public float intensity;
		public bool progressive;
		
		public ShakeData(float _time, float _duration, float _intensity, bool _progressive) {
			time = _time;
			duration = _duration;
			intensity = _intensity;
			progressive = _progressive;
		}
	}
	
	/// <summary>
	/// Sorted by the number in each name; a leg always runs from currentStep to currentStep + 1.
	/// </summary>
	private List<GameObject> steps;
	int currentStep;
	bool isMoving;
	float startMoveTime;
	float moveTime;
	private GameManager gameManager;
	private GameCamera gameCamera;
	private bool movementEnabled;
	private bool canGoToNextStep;
	
	enum InterpolationType {
		EaseInOutQuad,
		EaseInQuad,
		EaseOutQuad,
		Constant,
	}
	
	InterpolationType interpolationType;
	
	/// <summary>
	/// Current speed factor, moved toward intSpeedTo at one unit per second; at 0 both smoothing
	/// and leg progress freeze.
	/// </summary>
	private float intSpeed = 1.0f;
	private float intSpeedTo = 1.0f;
	
	Vector3 wantedPos;
	Quaternion wantedRot;
	
	/// <summary>
	/// Time the last step was reached; -1 while the level is not ending.
	/// </summary>
	private float levelEndTimer = -1.0f;
	
	// Shake data
	protected bool noiseProgressive;
	protected Vector3 noise = new Vector3();
	/// <summary>
	/// End time of the current shake; -1 when none is running.
	/// </summary>
	protected float noiseTimer = -1.0f;
	protected float noiseIntensity = 1.0f;
	protected float noiseDuration = 1.0f;
	
	// Interpolator functions
	
	float EaseInOutQuad(float t, float b, float c, float d) {
		// Uses t elapsed, b start, c change and d duration; e.g. d 2 gives 0.125 at t 0.5 and
		// 0.875 at t 1.5.
		if (((t /= d / 2) < 1))
			return c / 2 * t * t + b;
		t--;
		return -c / 2 * (t * (t - 2) - 1) + b;
	}
	
	float EaseInQuad(float t, float b, float c, float d) {
		// Accelerating ease; t 0.5 of d 1 gives 0.25.
		t /= d;
		return c * t * t + b;
	}
	
	float EaseOutQuad(float t, float b, float c, float d) {
		// Decelerating ease; t 0.5 of d 1 gives 0.75.
		t /= d;
		return -c * t * (t - 2) + b;
	}
	
	public int CurrentStep { 
		get { return currentStep; }
		set { currentStep = value; }
	}
	
	public bool CanGoToNextStep {
		set { canGoToNextStep = value; }
	}
	
	public void StartShake(ShakeData _shakeData) {
		// A shake starting before the running one ends is dropped only if it is weaker; e.g. with
		// a shake of intensity 1 ending at 10, one at 9 with 0.5 is ignored.
		if(_shakeData.time - noiseTimer < 0.0f && _shakeData.intensity < noiseIntensity)
			return;
		
		noiseTimer = _shakeData.time + _shakeData.duration;
		noiseIntensity = _shakeData.intensity;
		noiseProgressive = _shakeData.progressive;
		noiseDuration = _shakeData.duration;
	}
	
	int ExtractInt(string str) {
        int numInt = -1;
        string digits = string.Empty;
        foreach (char c in str) {
            if (System.Char.IsDigit(c))
                digits += c;
        }
        if (digits.Length > 0)
            numInt = int.Parse(digits);
        return numInt;
    }

    int SortByName(GameObject a, GameObject b) {
        return (ExtractInt(b.name) > ExtractInt(a.name)) ? -1 : 1;
    }
	
	public void GoToNextStep() {
		if(isMoving) return;
		// No leg starts from the last step.
		if(currentStep >= (steps.Count - 1)) return;
		
		isMoving = true;
		
		Vector3 pos = steps[currentStep+1].transform.position - steps[currentStep].transform.position;
		
		float dist = pos.magnitude;
		StepMovementDescr prevSD = steps[currentStep].GetComponent<StepMovementDescr>();
		StepMovementDescr nextSD = steps[currentStep+1].GetComponent<StepMovementDescr>();
		
		// The leg duration comes from the departing step's speed; e.g. 10 units at vel 5 take 2
		// seconds.
		moveTime = dist / prevSD.vel;
		
		if(prevSD.unequipWeapons) {
			gameCamera.DisableAllWeapons();
		}
		
		// Passing through both ends is constant, leaving a stop only eases in, arriving at a stop
		// only eases out, and stop to stop eases both ways.
		if(nextSD.noStop) {
			if(steps[currentStep].GetComponent<StepMovementDescr>().noStop)
				interpolationType = InterpolationType.Constant;
			else
				interpolationType = InterpolationType.EaseInQuad;
		} else if(steps[currentStep].GetComponent<StepMovementDescr>().noStop) {
			interpolationType = InterpolationType.EaseOutQuad;
		} else {
			interpolationType = InterpolationType.EaseInOutQuad;
		}
				
		// Measured with Time.time, as elapsed is in UpdateMovement.
		startMoveTime = Time.time;
		
		// Consumed, so the leg after this one needs a new permission.
		canGoToNextStep = false;
	}
	
	void UpdateMovement() {
		float dt = TimeManager.GetDeltaTime;
		
		intSpeed = Mathf.MoveTowards(intSpeed, intSpeedTo, dt);
		// A lerp factor of five per second scaled by speed, so the transform trails the wanted
		// pose exponentially.
		float delta = dt * 5.0f * intSpeed;
		
		transform.position = Vector3.Lerp(transform.position, wantedPos, delta);
		transform.rotation = Quaternion.Lerp(transform.rotation, wantedRot, delta);
		
		if(isMoving) {
			// Pushes the start forward by the unused part of dt; at speed 0 elapsed stops growing,
			// and at 0.5 it grows at half rate.
			startMoveTime += dt * (1.0f - intSpeed);
			float elapsed = Time.time - startMoveTime;
			float percent = 1.0f;
			// Past moveTime, percent stays 1, which ends the leg.
			if(elapsed < moveTime) {
				if(interpolationType == InterpolationType.EaseInOutQuad)
					percent = EaseInOutQuad(elapsed, 0.0f, 1.0f, moveTime);
				else if(interpolationType == InterpolationType.Constant)
					percent = elapsed / moveTime;
				else if(interpolationType == InterpolationType.EaseInQuad)
					percent = EaseInQuad(elapsed, 0.0f, 1.0f, moveTime);
				else if(interpolationType == InterpolationType.EaseOutQuad)
					percent = EaseOutQuad(elapsed, 0.0f, 1.0f, moveTime);
			}
			
			wantedPos = Vector3.Lerp(steps[currentStep].transform.position, steps[currentStep+1].transform.position, percent);
			wantedRot = Quaternion.Lerp(steps[currentStep].transform.rotation, steps[currentStep+1].transform.rotation, percent);
			
			// No arrival is handled while a level end timer runs.
			if(percent >= 1.0f && levelEndTimer < 0.0f) {
				isMoving = false;
				
				currentStep++;
				if(currentStep >= (steps.Count - 1)) { // Last step, levels completed
					// The end timer only starts while playing.
					if(gameManager.GameState == GameManager.GameStates.Playing)
						levelEndTimer = TimeManager.GetTime;
				} else {
					StepMovementDescr sd = steps[currentStep].GetComponent<StepMovementDescr>();
					
					if(sd.noStop) {
						GoToNextStep();
					} else {
						// Weapons return unless a boss manager exists and its Step is below 1.
						if(!LevelBossManager.Instance || LevelBossManager.Instance.Step >= 1)
							gameCamera.ReEnableWeapons();
					}
				}
			}
		} else {
			wantedPos = steps[currentStep].transform.position;
			wantedRot = steps[currentStep].transform.rotation;
			
			// While idle, the camera holds the current step until a wave completion, a breakables
			// set or the CanGoToNextStep setter grants the next leg.
			if(canGoToNextStep) {
				GoToNextStep();
			}
		}
	}
	
	void InitNoise() {
		noise = new Vector3();
		noiseTimer = -1.0f;
		noiseIntensity = 1.0f;
		noiseDuration = 1.0f;
		noiseProgressive = false;
	}
	
	void UpdateNoise() {
		if(noiseTimer < 0.0f) 
			return;
		
		float t = TimeManager.GetTime;
		float dt = TimeManager.GetDeltaTime;
		
		bool shake = false;
		if((t - noiseTimer) <= 0.0f && gameManager.GameState == GameManager.GameStates.Playing) {
			shake = true;
		}
		
		if(shake) {
			float prog = 1.0f;
			
			if(noiseProgressive) { // reduce over time
				// Remaining share of the shake; e.g. 0.5 s left of 2 s gives 0.25.
				prog = (noiseTimer - t) / noiseDuration;
			}

			Vector3 finalPos = new Vector3();
			finalPos.x = Random.Range(-noiseIntensity, noiseIntensity);
			finalPos.y = Random.Range(-noiseIntensity, noiseIntensity);
			finalPos.z = Random.Range(-noiseIntensity, noiseIntensity);
			finalPos *= prog;
			
			// A random target in a cube of plus or minus intensity, approached at ten per second
			// to soften the jitter.
			noise = Vector3.Lerp(noise, finalPos, Mathf.Min(dt * 10.0f, 1.0f));
			
		} else {
			noise = Vector3.Lerp(noise, new Vector3(), Mathf.Min(dt * 8.0f, 1.0f));
			// Once the decaying offset drops under 0.5, it snaps to zero and the shake stops.
			if(noise.magnitude < 0.5f) {
                noise = new Vector3();
				noiseTimer = -1.0f;
			}
		}
		
		// Offsets a look target ten units ahead, so the noise tilts the view without moving the
		// camera.
		transform.LookAt(transform.position + transform.forward * 10.0f + noise);
	}
	
	void Awake() {
		gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
		gameCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameCamera>();
		
		InitNoise();
	}
	
	void OnLoadNewLevel() { // Level end activate new level, start this level
		movementEnabled = false;
		transform.position = new Vector3();
		levelEndTimer = -1.0f;
	}
	
	void OnLevelStarted() { // All level is loaded and ready and start the movement
		GameObject stepsGameObject = GameObject.FindGameObjectWithTag("cameraSteps");
		
		steps = new List<GameObject>();
		
		for(int i = 0; i < stepsGameObject.transform.childCount; ++i) {
			steps.Add(stepsGameObject.transform.GetChild(i).gameObject);
		}
		
		steps.Sort(SortByName);
		
		currentStep = 0;
		transform.position = steps[currentStep].transform.position;
		transform.rotation = steps[currentStep].transform.rotation;
		
		wantedPos = transform.position;
		wantedRot = transform.rotation;
		
		InitNoise();
		
		movementEnabled = false;
		canGoToNextStep = false;
		
		intSpeed = 1.0f;
		intSpeedTo = 1.0f;
		levelEndTimer = -1.0f;
	}
	
	void Update() {
		if(!movementEnabled) return;
		if(gameManager.GameState != GameManager.GameStates.Playing) return;
		
		// avoid movement during timescale freeze or if is it paused
		if(TimeManager.Instance.TimeSource.IsPaused) return;
		
		UpdateMovement();
		UpdateNoise();
		
		// The level completes 0.8 s after the last step is reached.
		if(levelEndTimer > 0.0f) {
			if((TimeManager.GetTime - levelEndTimer) > 0.8f) {
				levelEndTimer = -1.0f;
	            gameManager.LevelCompleted();
			}
		}
	}
	
	void OnEntityWaveCompleted() {
		// While a boss manager is present, wave completion does not release the camera.
		if(LevelBossManager.Instance)
			return;
		
		canGoToNextStep = true;
	}
	
	void OnStartGameplay() {
		movementEnabled = true;
		GoToNextStep();
	}
	
	public void OnChangeCameraStepSpeed(float speedTo, bool immediate) {
		intSpeedTo = speedTo;
		if(immediate)
			intSpeed = intSpeedTo;
	}
	
	// A trigger the camera enters, or one a BreakablesTrigger activates, starts the waves and boss steps waiting on it.
	void OnTriggerEnter(Collider other) { OnSpawnTrigger(other.gameObject); }
	void OnSpawnTrigger(GameObject triggerGo) { LevelRoot.Instance.BroadcastMessage("OnSpawnTriggerEntered", triggerGo, SendMessageOptions.DontRequireReceiver); }
}
