using UnityEngine;

// Hides Android's navigation and status bars in immersive sticky mode; other platforms have nothing to hide.
public static class DisableSystemUI {
	// View.SYSTEM_UI_FLAG_ LAYOUT_STABLE | LAYOUT_HIDE_NAVIGATION | LAYOUT_FULLSCREEN | HIDE_NAVIGATION | FULLSCREEN | IMMERSIVE_STICKY
	const int ImmersiveSticky = 0x100 | 0x200 | 0x400 | 0x2 | 0x4 | 0x1000;

	public static void DisableNavUI() {
		if(Application.platform != RuntimePlatform.Android)
			return;
		using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			// The window's view may only be changed on the UI thread.
			activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
				activity.Call<AndroidJavaObject>("getWindow").Call<AndroidJavaObject>("getDecorView").Call("setSystemUiVisibility", ImmersiveSticky);
			}));
		}
	}
}
