// Engine stand-in: legacy Animation. There are no curves: a clip is a name, a length in seconds, a wrap mode and
// events. Each clip has a state (this[name]) whose time advances by Time.deltaTime*speed after Update while it
// plays; an event is sent by name (DontRequireReceiver) to this GameObject when the time passes its time, with its
// param as an int when it reads as one, else as a string ("" when absent). Play(name) plays a clip (keeping its
// time, so it restarts only after a Stop or its end) and stops and rewinds the others; CrossFade is a Play. Once (and
// Default) stops and rewinds at the end, so isPlaying goes false; Loop and PingPong keep playing (time keeps
// growing, events fire each cycle); ClampForever keeps playing with normalizedTime >= 1. Speed 0 freezes a clip
// (no time, no events, no end). playAutomatically (default true) plays "clip" on enable if nothing plays;
// disabling stops all. A clip's curves are kept to what the views need, as steps: "keys" switch a child (path ""
// for the object itself) active or inactive and "moves" set its local position; the last key at or before the
// clip's time holds (the first before it), applied while the clip plays and on Play and Sample. Resource fields
// (clip lengths default to 1; list events and keys in time order):
//   { "type": "Animation", "clip": "popupAnim", "playAutomatically": true,
//     "clips": [ { "name": "popupAnim", "length": 0.5, "wrap": "Once",
//                  "events": [ { "time": 0.5, "function": "StopAnimEvent", "param": "" } ],
//                  "keys": [ { "time": 0, "path": "Step2", "active": false } ],
//                  "moves": [ { "time": 0.5, "path": "holder", "pos": [0, 0, 0] } ] } ] }
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string function;
		public string param;

		// Sends the events whose time lies in (from, to], in every cycle when the clip loops; stops early when
		// still() turns false (an event stopped or moved its clip).
		internal static void Fire(GameObject go, List<AnimationEvent> events, float from, float to, float length, bool loop, Func<bool> still)
		{
			if (events == null || events.Count == 0 || to <= from) return;
			int first = loop ? (int)Math.Floor(from / length) : 0, last = loop ? (int)Math.Floor(to / length) : 0;
			for (int k = first; k <= last; k++)
				foreach (AnimationEvent e in events)
				{
					float t = e.time + k * length;
					if (t <= from || t > to) continue;
					if (int.TryParse(e.param, out int i)) go.SendMessage(e.function, i, SendMessageOptions.DontRequireReceiver);
					else go.SendMessage(e.function, e.param ?? "", SendMessageOptions.DontRequireReceiver);
					if (!still()) return;
				}
		}
	}

	[Serializable]
	public class AnimationKey
	{
		public float time;
		public string path = "";
		public bool active;
		public Vector3 pos;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrap;
		public List<AnimationEvent> events = new List<AnimationEvent>();
		public List<AnimationKey> keys = new List<AnimationKey>();
		public List<AnimationKey> moves = new List<AnimationKey>();

		// Applies the step curves at time t to the object holding the Animation.
		internal void Apply(Transform root, float t)
		{
			if (keys.Count == 0 && moves.Count == 0) return;
			foreach (AnimationKey k in Holding(keys, t)) Target(root, k)?.gameObject.SetActive(k.active);
			foreach (AnimationKey k in Holding(moves, t))
			{
				Transform c = Target(root, k);
				if (c != null) c.localPosition = k.pos;
			}
		}

		static Transform Target(Transform root, AnimationKey k) { return k.path.Length == 0 ? root : root.Find(k.path); }

		static IEnumerable<AnimationKey> Holding(List<AnimationKey> list, float t)
		{
			Dictionary<string, AnimationKey> held = new Dictionary<string, AnimationKey>();
			foreach (AnimationKey k in list)
				if (k.time <= t || !held.ContainsKey(k.path)) held[k.path] = k;
			return held.Values;
		}
	}

	public class AnimationState
	{
		internal readonly AnimationClip clip;
		internal bool playing;
		public float speed = 1f;
		public float time;

		internal AnimationState(AnimationClip clip) { this.clip = clip; }

		public string name { get { return clip.name; } }
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return time / clip.length; } set { time = value * clip.length; } }
	}

	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public List<AnimationClip> clips = new List<AnimationClip>();
		Dictionary<string, AnimationState> states;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in clips) states[c.name] = new AnimationState(c);
				}
				return states;
			}
		}

		// "clip" names one of the clips; a name not among them adds a clip of that name.
		internal override void OnLoaded()
		{
			if (clip == null) return;
			AnimationClip c = clips.Find(x => x.name == clip.name);
			if (c != null) clip = c;
			else clips.Add(clip);
		}

		internal override void OnCloned(Component source) { states = null; }
		internal override void EngineEnable() { if (playAutomatically && clip != null && !isPlaying) Play(); }
		internal override void EngineDisable() { Stop(); }

		public AnimationState this[string name]
		{
			get
			{
				States.TryGetValue(name, out AnimationState s);
				return s;
			}
		}

		public System.Collections.IEnumerator GetEnumerator() { return States.Values.GetEnumerator(); }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States.Values)
					if (s.playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in States.Values)
				if (o != s) Rewind(o);
			s.playing = true;
			s.clip.Apply(transform, s.time);
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in States.Values) Rewind(s);
		}
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) Rewind(s);
		}

		static void Rewind(AnimationState s)
		{
			s.playing = false;
			s.time = 0;
		}

		public void Sample()
		{
			foreach (AnimationState s in States.Values)
				if (s.playing) s.clip.Apply(transform, s.time);
		}

		internal override void EngineUpdate()
		{
			foreach (AnimationState s in new List<AnimationState>(States.Values))
			{
				if (!s.playing || s.speed == 0) continue;
				float from = s.time, to = s.time + Time.deltaTime * s.speed;
				WrapMode wrap = s.clip.wrap;
				s.time = to;
				s.clip.Apply(transform, wrap == WrapMode.Loop || wrap == WrapMode.PingPong ? to % s.length : Math.Min(to, s.length));
				AnimationEvent.Fire(gameObject, s.clip.events, from, to, s.length, wrap == WrapMode.Loop || wrap == WrapMode.PingPong, () => s.playing && s.time == to);
				if (s.playing && s.time == to && (wrap == WrapMode.Default || wrap == WrapMode.Once) && to >= s.length) Rewind(s);
			}
		}
	}
}
