// Engine stand-in: Animator. There are no curves: a controller (a resource shared by prefabs,
// "controller": "res:Animators/Enemy") lists layers, each playing one state at a time (the first state at start,
// and again after the object is deactivated, which also clears the parameters). After Update, each layer first takes
// the first transition that holds (any-state ones, without "from", before those from its current state; an
// any-state transition never re-enters the current state), switching at once to "to" at time 0, then its
// normalizedTime grows by Time.deltaTime*speed/length (past 1 for a state that does not loop; a looping one keeps
// counting, the integer part being the loops done) and the state's events whose time (seconds) is passed are sent
// by name to this GameObject as the legacy Animation does. Play(hash, layer[, normalizedTime]) switches at once
// (without a time: kept when it is the current state, else 0). The state's nameHash is StringToHash("Layer.State").
// Parameters need no declaration and start at 0/false. A transition holds when all its conditions hold and, with an
// exitTime, the normalizedTime has reached it (a looping state: crossed it in the last frame, in any loop).
// Condition modes: If, IfNot (bools), Greater, Less (floats, ints), Equals, NotEqual (ints). Resources/Animators/X.json:
//   { "layers": [ { "name": "LocomotionLayer",
//       "states": [ { "name": "Spawn", "length": 1.2 }, { "name": "Stay", "length": 2, "loop": true },
//                   { "name": "Atterraggio", "length": 0.5,
//                     "events": [ { "time": 0.1, "function": "ShootShurikenLeft", "param": "" } ] } ],
//       "transitions": [ { "from": "Spawn", "to": "Stay", "exitTime": 1 },
//                        { "from": "Stay", "to": "Atterraggio", "conditions": [ { "param": "Jump", "mode": "If" },
//                                                                               { "param": "Speed", "mode": "Less", "value": 0.1 } ] },
//                        { "to": "Stay", "conditions": [ { "param": "Hit", "mode": "IfNot" } ] } ] } ] }
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public List<Layer> layers = new List<Layer>();

		[Serializable]
		public class Layer
		{
			public string name;
			public List<State> states = new List<State>();
			public List<Transition> transitions = new List<Transition>();
		}

		[Serializable]
		public class State
		{
			public string name;
			public float length = 1f;
			public bool loop;
			public List<AnimationEvent> events = new List<AnimationEvent>();
		}

		[Serializable]
		public class Transition
		{
			public string from, to;
			public float exitTime;
			public List<Condition> conditions = new List<Condition>();
		}

		[Serializable]
		public class Condition
		{
			public string param, mode;
			public float value;
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; private set; }
		public float normalizedTime { get; private set; }

		internal AnimatorStateInfo(int nameHash, float normalizedTime) : this()
		{
			this.nameHash = nameHash;
			this.normalizedTime = normalizedTime;
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController controller;
		public float speed = 1f;
		Playing[] playing;
		Dictionary<string, float> parameters;

		sealed class Playing
		{
			public RuntimeAnimatorController.Layer layer;
			public RuntimeAnimatorController.State state;
			public float time, last;
		}

		// FNV-1a over the characters.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}

		Playing[] Layers()
		{
			if (playing == null)
			{
				parameters = new Dictionary<string, float>();
				List<Playing> list = new List<Playing>();
				if (controller != null)
					foreach (RuntimeAnimatorController.Layer l in controller.layers)
						list.Add(new Playing { layer = l, state = l.states.Count > 0 ? l.states[0] : null });
				playing = list.ToArray();
			}
			return playing;
		}

		void Set(string name, float value)
		{
			Layers();
			parameters[name] = value;
		}

		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public void SetInteger(string name, int value) { Set(name, value); }

		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			Playing p = Layers()[layer];
			RuntimeAnimatorController.State s = p.layer.states.Find(x => StringToHash(p.layer.name + "." + x.name) == stateNameHash);
			if (s == null) return;
			if (!float.IsNegativeInfinity(normalizedTime)) p.time = normalizedTime;
			else if (s != p.state) p.time = 0;
			p.last = p.time;
			p.state = s;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Playing[] ls = Layers();
			if (layerIndex >= ls.Length || ls[layerIndex].state == null) return new AnimatorStateInfo();
			Playing p = ls[layerIndex];
			return new AnimatorStateInfo(StringToHash(p.layer.name + "." + p.state.name), p.time);
		}

		internal override void OnCloned(Component source) { playing = null; }
		internal override void EngineDisable() { playing = null; }

		internal override void EngineUpdate()
		{
			foreach (Playing p in Layers())
			{
				if (p.state == null) continue;
				RuntimeAnimatorController.Transition t = p.layer.transitions.Find(x => x.from == null && x.to != p.state.name && Holds(x, p))
					?? p.layer.transitions.Find(x => x.from == p.state.name && Holds(x, p));
				if (t != null)
				{
					p.state = p.layer.states.Find(x => x.name == t.to);
					p.time = 0;
				}
				RuntimeAnimatorController.State s = p.state;
				float from = p.time, to = p.time + Time.deltaTime * speed / s.length;
				p.last = from;
				p.time = to;
				AnimationEvent.Fire(gameObject, s.events, from * s.length, to * s.length, s.length, s.loop, () => p.state == s && p.time == to);
			}
		}

		bool Holds(RuntimeAnimatorController.Transition t, Playing p)
		{
			if (t.exitTime > 0 && (p.state.loop ? Math.Floor(p.time - t.exitTime) <= Math.Floor(p.last - t.exitTime) : p.time < t.exitTime)) return false;
			foreach (RuntimeAnimatorController.Condition c in t.conditions)
			{
				parameters.TryGetValue(c.param, out float v);
				bool ok;
				switch (c.mode)
				{
					case "If": ok = v != 0; break;
					case "IfNot": ok = v == 0; break;
					case "Greater": ok = v > c.value; break;
					case "Less": ok = v < c.value; break;
					case "Equals": ok = v == c.value; break;
					case "NotEqual": ok = v != c.value; break;
					default: throw new FormatException("unknown condition mode " + c.mode);
				}
				if (!ok) return false;
			}
			return true;
		}
	}
}
