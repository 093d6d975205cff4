/*
 * Tests the UI toolkit on a scene built by hand. Boot resets the host, creates the TimeManager and
 * UIManager, and puts a UiProbe on an object tagged interface, which records every pause, resume
 * and button message in order. Button places 1x1 colliders in UI units, and Tap sends a began
 * touch and an ended touch a frame apart, so each test can check which button a screen point
 * reaches. The last two tests use no probe: one parses translation XML, the other formats times.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Receives what the toolkit sends: the clock's OnPause/OnResume (as GameInterface does) and button handlers.
public class UiProbe : MonoBehaviour
{
	public List<string> calls = new List<string>();
	/// <summary>
	/// The front popup's name is taken at the moment of the pause, which shows whether AddPopup
	/// stacked the popup before pausing.
	/// </summary>
	void OnPause() { calls.Add("OnPause front=" + (UIManager.Instance != null && UIManager.Instance.FrontPopup != null ? UIManager.Instance.FrontPopup.name : "none")); }
	void OnResume() { calls.Add("OnResume"); }
	void OnPressed(UIButton b) { calls.Add("pressed " + b.name); }
	void OnRelease(UIButton b) { calls.Add("release " + b.name); }
	void OnOutside(UIButton b) { calls.Add("outside " + b.name); }
}

public class UiToolkitTests
{
	UiProbe probe;

	/// <summary>
	/// Each test that starts with Boot gets a reset host and a new temp data folder.
	/// </summary>
	void Boot()
	{
		Host.Reset();
		Host.DataPath = Path.Combine(Path.GetTempPath(), "ui-" + System.Guid.NewGuid());
		new GameObject("managers").AddComponent<TimeManager>().gameObject.AddComponent<UIManager>();
		GameObject ui = new GameObject("interface");
		ui.tag = "interface";
		probe = ui.AddComponent<UiProbe>();
	}

	// A 1x1 button centred at (x, y, z) in UI units (pixel = 480 + 100x, 320 + 100y on the 960x640 screen).
	UIButton Button(string name, float x, float y, float z, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so (x, y, z) becomes the world position. The z
		// value orders overlapping buttons: in these tests the lower z, 0, is the nearer one.
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, z);
		// A 1x1 collider covers 100x100 pixels, so a button at (1, 1) spans 530 to 630 by 370 to
		// 470.
		go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
		UIButton b = go.AddComponent<UIButton>();
		b.target = probe.gameObject;
		b.pressMessage = "OnPressed";
		b.releaseMessage = "OnRelease";
		b.releaseOutsideMessage = "OnOutside";
		return b;
	}

	/// <summary>
	/// Each phase gets its own Step, so the button sees the press and the release in separate
	/// frames.
	/// </summary>
	void Tap(float px, float py)
	{
		Host.Touch(0, TouchPhase.Began, new Vector2(px, py));
		Host.Step();
		Host.Touch(0, TouchPhase.Ended, new Vector2(px, py));
		Host.Step();
	}

	[Fact]
	public void PausesStackAndOnlyTheFirstAndLastTellTheInterface()
	{
		Boot();
		TimeSource clock = TimeManager.Instance.TimeSource;
		Host.Run(1f);
		float t = TimeManager.GetTime;
		Assert.Equal(1f, t, 3);

		// Two pauses send one OnPause, because the clock counts them.
		clock.Pause();
		clock.Pause();
		Assert.Equal(new[] { "OnPause front=none" }, probe.calls);
		Assert.Equal(0f, Time.timeScale);
		// While paused, one second of host time leaves game time unchanged and the delta at 0.
		Host.Run(1f);
		Assert.Equal(t, TimeManager.GetTime);
		Assert.Equal(0f, TimeManager.GetDeltaTime);

		// One resume out of two leaves the clock paused and sends nothing.
		clock.Resume();
		Assert.True(clock.IsPaused);
		Assert.Single(probe.calls);
		// The third resume goes past the count, yet only one OnResume is recorded, and a later
		// single Pause still sends OnPause, so the count did not go below zero.
		clock.Resume();
		clock.Resume();
		Assert.False(clock.IsPaused);
		Assert.Equal(new[] { "OnPause front=none", "OnResume" }, probe.calls);
		Assert.Equal(1f, Time.timeScale);

		clock.TimeMultiplier = 3f;
		// With a multiplier of 3, one second of host time adds 3 to game time.
		Host.Run(1f);
		Assert.Equal(t + 3f, TimeManager.GetTime, 3);
		clock.Pause();
		Assert.Equal(3, probe.calls.Count);
	}

	[Fact]
	public void PopupStackGatesTouchesToTheFrontPopup()
	{
		Boot();
		UIButton pageBtn = Button("pageBtn", 0, 0, 2);
		Button("pageOther", -3, 0, 2);
		GameObject popup = new GameObject("popup");
		popup.SetActive(false);
		Button("popupBtn", 0, 0, 0, popup.transform);

		// A pausing popup is in front before the interface hears of the pause.
		UIManager.Instance.AddPopup(popup, true);
		Assert.True(popup.activeSelf);
		Assert.Same(popup, UIManager.Instance.FrontPopup);
		Assert.Equal("OnPause front=popup", probe.calls[0]);
		probe.calls.Clear();

		// (480, 320) hits both pageBtn and popupBtn, and (180, 320) hits pageOther, but only the
		// front popup's button answers.
		Tap(480, 320);
		Tap(180, 320);
		Assert.Equal(new[] { "pressed popupBtn", "release popupBtn" }, probe.calls);

		// A null removal is tolerated; removing the popup then empties the stack, and pageOther
		// answers again.
		UIManager.Instance.RemovePopup(null);
		UIManager.Instance.RemovePopup(popup);
		Assert.Null(UIManager.Instance.FrontPopup);
		probe.calls.Clear();
		Tap(180, 320);
		Assert.Equal(new[] { "pressed pageOther", "release pageOther" }, probe.calls);

		// Out of the stack, the popup's button is still the nearer one: one touch, one button.
		probe.calls.Clear();
		Tap(480, 320);
		Assert.Equal(new[] { "pressed popupBtn", "release popupBtn" }, probe.calls);

		UIManager.Instance.AddPopup(popup);
		// ClearsPopups removes the stacked popup, and the Step lets its destruction take effect
		// before popup == null is checked.
		UIManager.Instance.ClearsPopups();
		Host.Step();
		Assert.Null(UIManager.Instance.FrontPopup);
		Assert.True(popup == null);
		probe.calls.Clear();
		Tap(480, 320);
		Assert.Equal(new[] { "pressed pageBtn", "release pageBtn" }, probe.calls);
	}

	[Fact]
	public void ButtonSendsPressReleaseAndReleaseOutside()
	{
		Boot();
		UIButton b = Button("btn", 1, 1, 0);

		// Touch id 3 at (570, 410) lies inside the button centred at (580, 420), and moving within
		// the button keeps PressedPos following the finger.
		Host.Touch(3, TouchPhase.Began, new Vector2(570, 410));
		Host.Step();
		Assert.Equal(new[] { "pressed btn" }, probe.calls);
		Assert.Equal(new Vector2(570, 410), b.PressedPos);
		Host.Touch(3, TouchPhase.Moved, new Vector2(590, 430));
		Host.Step();
		Assert.Equal(new Vector2(590, 430), b.PressedPos);
		Host.Touch(3, TouchPhase.Ended, new Vector2(590, 430));
		Host.Step();
		Assert.Equal(new[] { "pressed btn", "release btn" }, probe.calls);

		probe.calls.Clear();
		Host.Touch(3, TouchPhase.Began, new Vector2(580, 420));
		Host.Step();
		// Ending at (800, 420), outside 530 to 630, sends the outside message instead of release.
		Host.Touch(3, TouchPhase.Moved, new Vector2(800, 420));
		Host.Step();
		Host.Touch(3, TouchPhase.Ended, new Vector2(800, 420));
		Host.Step();
		Assert.Equal(new[] { "pressed btn", "outside btn" }, probe.calls);

		probe.calls.Clear();
		// (480, 320) misses the button, so nothing is sent, and the tap at its centre while it is
		// disabled sends nothing either.
		Tap(480, 320);
		b.State = UIButton.StateType.Disabled;
		Tap(580, 420);
		Assert.Empty(probe.calls);
		b.State = UIButton.StateType.Normal;
		Tap(580, 420);
		Assert.Equal(new[] { "pressed btn", "release btn" }, probe.calls);
	}

	[Fact]
	public void TranslatorReadsTheParsedXml()
	{
		Host.Reset();
		Host.DataPath = Path.Combine(Path.GetTempPath(), "ui-" + System.Guid.NewGuid());
		GameObject go = new GameObject("translator");
		// The object stays inactive while xml is assigned, so the component only starts once the
		// text is set.
		go.SetActive(false);
		Translator tr = go.AddComponent<Translator>();
		// The text mixes a declaration, a comment, an &amp; entity and a CDATA block, and the
		// asserts expect each one decoded.
		tr.xml = new TextAsset { text = "<?xml version=\"1.0\"?>\n<!-- texts -->\n<translations>\n"
			+ "  <lang id=\"en\">\n    <score>Score</score>\n    <quit>Quit &amp; lose</quit>\n  </lang>\n"
			+ "  <lang id=\"it\">\n    <score>Punteggio</score>\n    <quit><![CDATA[Esci <ora>]]></quit>\n  </lang>\n</translations>\n" };
		go.SetActive(true);

		Assert.Equal("Score", Translator.Instance.GetText("score"));
		Assert.Equal("Quit & lose", Translator.Instance.GetText("quit"));
		Translator.Instance.ChangeLanguage("it");
		Assert.Equal("Punteggio", Translator.Instance.GetText("score"));
		Assert.Equal("Esci <ora>", Translator.Instance.GetText("quit"));
	}

	[Fact]
	public void TimesReadAsMinutesAndSeconds()
	{
		// The argument counts as seconds: 240 gives 4:00, 75.9 drops its fraction to give 1:15,
		// and with true, 3725 splits into 1 hour, 2 minutes and 5 seconds.
		Assert.Equal("4:00", Core.StringUtils.MillisecondsToTime(240f, false));
		Assert.Equal("1:15", Core.StringUtils.MillisecondsToTime(75.9f, false));
		Assert.Equal("0:05", Core.StringUtils.MillisecondsToTime(5f, false));
		Assert.Equal("1:02:05", Core.StringUtils.MillisecondsToTime(3725f, true));
	}
}
