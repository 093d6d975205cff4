/*
 * Runs a state machine whose states are integer keys mapped to message names. Changing State sends
 * the old state's exit message and the new state's enter message to that state's object, and
 * UpdateFSM sends the current state's exec message on each call. Messages carry the time and need
 * no receiver. Negative keys, such as the starting -100, count as no state and send nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class FSM_ : MonoBehaviour {
	public Dictionary< int, StateData > states;
	
	private int prevState = -100;
	private int currentState = -100;

	public int PrevState {
		set {
			prevState = value;
		}
		get {
			return prevState;
		}
	}

	public int State {
		set {
			// prevState is updated even when the old state was negative, so after any change it
			// holds the value that was replaced.
			prevState = currentState;
			if( prevState >= 0 )
				states[ prevState ].onExit( TimeManager.GetTime );
			
			currentState = value;
			if( currentState >= 0 )
				states[ currentState ].onEnter( TimeManager.GetTime );
		}
		get {
			return currentState;
		}
	}

	public void AddState( int key, string onEnter, string onExec, string onExit, GameObject fsmGo) {
		// Dictionary.Add throws on a duplicate key, so each key can be added only once. The
		// dictionary also exists only after Awake has run.
		states.Add( key, new StateData( key, onEnter, onExec, onExit, fsmGo ) );
	}

	public void AddState( int key, string onEnter, string onExec, string onExit) {
		AddState( key, onEnter, onExec, onExit, gameObject );
	}
	
	public void Awake() {
		states = new Dictionary<int, StateData>();
	}
	
	public void UpdateFSM(float time) {
		if( currentState < 0 )
			return;
		
		states[ currentState ].onExec( time );
	}
	
	public class StateData {
		public int id;
		public GameObject fsmGo;
		
		public string onEnterMessage;
		public string onExecMessage;
		public string onExitMessage;

		public StateData( int _id, string _onEnterMessage, string _onExecMessage, string _onExitMessage, GameObject _fsmGo ) {
			id = _id;
			onEnterMessage = _onEnterMessage;
			onExecMessage = _onExecMessage;
			onExitMessage = _onExitMessage;
			fsmGo = _fsmGo;
		}
		
		public void onEnter( float time ) {
			fsmGo.SendMessage(onEnterMessage, time, SendMessageOptions.DontRequireReceiver);
		}

		public void onExec( float time ) {
			fsmGo.SendMessage(onExecMessage, time, SendMessageOptions.DontRequireReceiver);
		}
		
		public void onExit( float time ) {
			fsmGo.SendMessage(onExitMessage, time, SendMessageOptions.DontRequireReceiver);
		}

	}
}
