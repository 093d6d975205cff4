// The host's part: boots scene `startup` and turns commands into frames of simulated time and input:
// wait <seconds>, tap <name or path> (or PlusOneButton), swipe <x0> <y0> <x1> <y1>, throw <name>, key <KeyCode>, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class GameHost
{
	public const float FrameTime = 1 / 30f;

	public static void Boot(string dataPath, int randomSeed = 1)
	{
		Host.Reset(randomSeed);
		if (dataPath != null) Host.DataPath = dataPath;
		Host.ContentPath = AppContext.BaseDirectory;
		Host.SceneAlias = LevelFor;
		Host.LoadScene("startup");
	}

	// Every mission of a type loads the one stand-in level of that type (Scenes/level_<type>.json); a boss
	// mission, the level of its boss (level_bonus_boss_<boss>.json).
	static string LevelFor(string scene)
	{
		if (WorldConfiguration.worlds != null)
			foreach (WorldConfiguration.World world in WorldConfiguration.worlds)
				foreach (WorldConfiguration.Mission m in world.missions)
					if (m.sceneName == scene)
						return ("level_" + m.missionType + (m.missionIcon == WorldConfiguration.Mission.MissionIcon.NONE ? "" : "_" + m.missionIcon)).ToLowerInvariant();
		return scene;
	}

	// Runs one command; false when the program should end.
	public static bool Execute(string line, TextWriter output)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0])
		{
			case "quit": return false;
			case "wait": Host.Run(F(w[1])); break;
			case "tap": if (!Tap(Rest(w))) output.WriteLine("no button " + Rest(w)); break;
			case "swipe": Swipe(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
			case "throw": if (!Throw(Rest(w))) output.WriteLine("no object " + Rest(w)); break;
			case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Host.Step(FrameTime); break;
			case "show": output.Write(Show()); break;
			default: output.WriteLine("unknown command " + w[0]); break;
		}
		return !Host.QuitRequested;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static string Rest(string[] w) { return string.Join(" ", w, 1, w.Length - 1); }

	// The pixel position of a UI object (UI units are 1/100 of the 960x640 layout around the screen centre).
	static Vector2 UiToPixels(Vector3 p)
	{
		float s = Screen.height / 6.4f;
		return new Vector2(Screen.width * 0.5f + p.x * s, Screen.height * 0.5f + p.y * s);
	}

	public static UIButton FindButton(string name)
	{
		GameObject front = UIManager.Instance == null ? null : UIManager.Instance.FrontPopup;
		UIButton found = null;
		foreach (GameObject go in Host.Objects)
		{
			UIButton b = go.GetComponent<UIButton>();
			if (b == null || !go.activeInHierarchy || (go.name != name && !Path(go).EndsWith("/" + name))) continue;
			if (front != null && go.transform.IsChildOf(front.transform)) return b;
			if (found == null) found = b;
		}
		return found;
	}

	// The native +1 button (AN_PlusButton) shows outside the game's views; `tap PlusOneButton` is the player's +1.
	public const string PlusOneButton = "PlusOneButton";
	static bool PlusOneShowing { get { return AN_PlusButton.Last != null && AN_PlusButton.Last.IsShowing; } }

	public static bool Tap(string name)
	{
		if (name == PlusOneButton && PlusOneShowing)
		{
			AN_PlusButton.Last.Press();
			Host.Step(FrameTime);
			return true;
		}
		UIButton b = FindButton(name);
		if (b == null) return false;
		TapAt(b.transform.position);
		return true;
	}

	// A touch Began and Ended at a point of the UI.
	public static void TapAt(Vector3 uiPosition)
	{
		Vector2 p = UiToPixels(uiPosition);
		Host.Touch(0, TouchPhase.Began, p);
		Host.Step(FrameTime);
		Host.Touch(0, TouchPhase.Ended, p);
		Host.Step(FrameTime);
	}

	// A quick stroke: Began, two Moved frames, Ended (the throw reads the last Moved point).
	public static void Swipe(Vector2 from, Vector2 to)
	{
		Host.Touch(0, TouchPhase.Began, from);
		Host.Step(1 / 60f);
		Host.Touch(0, TouchPhase.Moved, Vector2.Lerp(from, to, 0.5f));
		Host.Step(1 / 60f);
		Host.Touch(0, TouchPhase.Moved, to);
		Host.Step(1 / 60f);
		Host.Touch(0, TouchPhase.Ended, to);
		Host.Step(1 / 60f);
	}

	// A swipe from the bottom centre of the screen (the throw area) towards the screen position of the object's
	// collider centre (its pivot when it has none).
	public static bool Throw(string name)
	{
		GameObject target = null;
		foreach (GameObject go in Host.Objects)
			if (go.activeInHierarchy && (go.name == name || Path(go).EndsWith("/" + name))) { target = go; break; }
		if (target == null || Camera.main == null) return false;
		Vector3 s = Camera.main.WorldToScreenPoint(Aim(target));
		Swipe(new Vector2(Screen.width * 0.5f, 40f), new Vector2(s.x, s.y));
		return true;
	}

	static Vector3 Aim(GameObject target)
	{
		Collider c = target.GetComponentInChildren<Collider>();
		if (c is CapsuleCollider capsule) return c.transform.TransformPoint(capsule.center);
		if (c is BoxCollider box) return c.transform.TransformPoint(box.center);
		if (c is SphereCollider sphere) return c.transform.TransformPoint(sphere.center);
		return target.transform.position;
	}

	static string Path(GameObject go)
	{
		string p = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}

	// The screen: the scene, the interface state, the HUD's hearts and shields, each active text and button (front
	// popup first), then what the player can throw at.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene: " + Application.loadedLevelName);
		GameObject ui = GameObject.FindGameObjectWithTag("interface");
		if (ui != null) sb.AppendLine("state: " + StateName(ui.GetComponent<GameInterface>().State));
		HudPageController hud = UnityEngine.Object.FindObjectOfType<HudPageController>();
		string hearts = "";
		if (hud != null)
			foreach (GameObject h in hud.hearts)
				if (h.activeInHierarchy) hearts += h.GetComponent<SpriteRenderer>().sprite.name == hud.heartOn.name ? " on" : " off";
		if (hearts != "") sb.AppendLine("hearts:" + hearts + ", shields: " + hud.shields.FindAll(s => s.activeInHierarchy).Count);
		GameObject front = UIManager.Instance == null ? null : UIManager.Instance.FrontPopup;
		HashSet<GameObject> shown = new HashSet<GameObject>();
		if (front != null)
		{
			sb.AppendLine("popup: " + front.name);
			List(front.transform, sb, shown);
		}
		if (PlusOneShowing) sb.AppendLine("  button " + PlusOneButton + " (native +1)");
		foreach (GameObject go in new List<GameObject>(Host.Objects))
			if (go.transform.parent == null) List(go.transform, sb, shown);
		foreach (GameObject go in Host.Objects)
		{
			string what = go.activeInHierarchy && Camera.main != null ? Target(go) : null;
			if (what == null) continue;
			Vector3 s = Camera.main.WorldToScreenPoint(Aim(go));
			if (s.z > 0 && s.x >= 0 && s.y >= 0 && s.x <= Screen.width && s.y <= Screen.height) sb.AppendLine("  " + what + " " + go.name + Stance(go));
		}
		return sb.ToString();
	}

	// What a throw can hit: a living enemy or innocent, an unbroken breakable, an enemy shuriken or bomb in flight, an
	// unbroken minigame object in the air (with its kind).
	static string Target(GameObject go)
	{
		Entity e = go.GetComponent<Entity>();
		Health h = go.GetComponent<Health>();
		if (e != null && (h == null || !h.Dead)) return e.Innocent ? "innocent" : "enemy";
		Breackable b = go.GetComponent<Breackable>();
		if (b != null && !b.IsBroken()) return "breakable";
		Shuriken s = go.GetComponent<Shuriken>();
		if (s != null && s.IsEnemyShuriken && s.collider.enabled && !s.Hit) return "weapon";
		if (go.GetComponent<Bomb>() != null && go.collider.enabled && go.layer == LayerMask.NameToLayer("enemyBomb")) return "weapon";
		ObjectLaunched o = go.GetComponent<ObjectLaunched>();
		if (o != null && o.launched && !o.IsBroken()) return "launched " + o.objectType;
		return null;
	}

	// An enemy or innocent stands in its controller's Stopped state; any other state is on its way.
	static string Stance(GameObject go)
	{
		FSM_ fsm = go.GetComponent<Entity>() == null ? null : go.GetComponent<FSM_>();
		if (fsm == null) return "";
		FieldInfo stopped = fsm.GetType().GetField("Stopped", BindingFlags.Public | BindingFlags.Static);
		return stopped != null && (int)stopped.GetValue(null) == fsm.State ? " (standing)" : " (on its way)";
	}

	static void List(Transform t, StringBuilder sb, HashSet<GameObject> shown)
	{
		if (!t.gameObject.activeInHierarchy || !shown.Add(t.gameObject)) return;
		UITextField field = t.GetComponent<UITextField>();
		TextMesh mesh = t.GetComponent<TextMesh>();
		string text = field != null ? field.text : mesh != null ? mesh.text : null;
		if (!string.IsNullOrEmpty(text)) sb.AppendLine("  text " + t.name + ": " + text.Replace("\n", " "));
		UIButton b = t.GetComponent<UIButton>();
		if (b != null)
		{
			Vector2 at = UiToPixels(t.position);
			sb.AppendLine("  button " + t.name + (b.State == UIButton.StateType.Disabled ? " (disabled)" : "") + string.Format(CultureInfo.InvariantCulture, " at {0:0} {1:0}", at.x, at.y));
		}
		foreach (Transform c in t) List(c, sb, shown);
	}

	static string StateName(int state)
	{
		foreach (FieldInfo f in typeof(GameInterface).GetFields(BindingFlags.Public | BindingFlags.Static))
			if (f.FieldType == typeof(int) && (int)f.GetValue(null) == state) return f.Name;
		return state.ToString();
	}
}
