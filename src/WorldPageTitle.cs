using UnityEngine;

// The title of the world the worlds page shows, with a "coming soon" label for a world that has no missions yet.
// Its Animation holds the clips WorldTitleEnterAnim, WorldTitleEnterWorldAnim and WorldTitleExitWorldAnim.
public class WorldPageTitle : MonoBehaviour {
	[System.NonSerialized]
	public WorldsPageController worldsPageController;
	public UITextField titleTextField;
	public GameObject comingSoonGo;

	public void OnArrow() {
		WorldConfiguration.World world = WorldConfiguration.worlds[worldsPageController.CurrentWorld];
		titleTextField.text = Translator.Instance.GetText(world.worldName);
		comingSoonGo.SetActive(world.missions.Count == 0);
	}

	public void PlayEnterAnim() {
		Play("WorldTitleEnterAnim");
	}

	public void PlayEnterWorldAnim() {
		Play("WorldTitleEnterWorldAnim");
	}

	public void PlayExitWorldAnim() {
		Play("WorldTitleExitWorldAnim");
	}

	public void RemoveCoomingSoon() {
		comingSoonGo.SetActive(false);
	}

	// Each animation shows the current world, as the page tells the title only when the world changes.
	void Play(string clip) {
		OnArrow();
		animation.Play(clip);
	}
}
