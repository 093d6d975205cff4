// Stands in for the "Google Mobile Ad" (AdMob) plugin: AndroidAdMobController, GoogleMobileAdBanner,
// GADBannerSize, GADInAppResolution. Nothing is drawn: banners and interstitials load on the next frame,
// banners keep their shown state, an interstitial opens and closes when shown. A banner shown or hidden and an
// interstitial are one line on standard output.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER }

public enum GADInAppResolution { RESOLUTION_SUCCESS }

public class GoogleMobileAdBanner
{
	public int id { get; private set; }
	public bool IsLoaded { get; private set; }
	public bool IsOnScreen { get; private set; }
	public bool ShowOnLoad { get; set; }
	public Action<GoogleMobileAdBanner> OnLoadedAction { get; set; }
	public Action<GoogleMobileAdBanner> OnFailedLoadingAction { get; set; }

	private readonly TextAnchor anchor;

	public GoogleMobileAdBanner(int id, TextAnchor anchor)
	{
		this.id = id;
		this.anchor = anchor;
	}

	public void Show()
	{
		IsOnScreen = true;
		Console.WriteLine("AdMob stand-in: banner " + id + " shown at " + anchor);
	}

	public void Hide()
	{
		IsOnScreen = false;
		Console.WriteLine("AdMob stand-in: banner " + id + " hidden");
	}

	// A new ad replaces the old one in place: nothing changes on screen here.
	public void Refresh() {}

	internal void Load()
	{
		IsLoaded = true;
		if (ShowOnLoad)
			Show();
		if (OnLoadedAction != null)
			OnLoadedAction(this);
	}
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	public event Action OnInterstitialLoaded;
	public event Action OnInterstitialOpened;
	public event Action OnInterstitialClosed;
	public event Action OnInterstitialFailedLoading; // loads here never fail, so this is never raised

	private readonly Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner>();
	private readonly List<GoogleMobileAdBanner> loading = new List<GoogleMobileAdBanner>();
	private int nextBannerId = 1;
	private bool interstitialLoading;
	private bool interstitialLoaded;

	// Ad unit ids, keywords, audience and test devices only shape which ads a real network sends.
	public void Init(string bannerAdUnitId) {}
	public void SetInterstisialsUnitID(string interstitialAdUnitId) {}
	public void AddKeyword(string keyword) {}
	public void TagForChildDirectedTreatment(bool tag) {}
	public void AddTestDevice(string deviceId) {}
	public void RecordInAppResolution(GADInAppResolution resolution) {}

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner(nextBannerId++, anchor);
		banners.Add(banner.id, banner);
		loading.Add(banner);
		return banner;
	}

	public void DestroyBanner(int id)
	{
		loading.Remove(banners[id]);
		banners.Remove(id);
	}

	public void LoadInterstitialAd()
	{
		interstitialLoading = true;
	}

	public void ShowInterstitialAd()
	{
		if (!interstitialLoaded)
			return;
		interstitialLoaded = false;
		Console.WriteLine("AdMob stand-in: interstitial shown");
		if (OnInterstitialOpened != null) OnInterstitialOpened();
		if (OnInterstitialClosed != null) OnInterstitialClosed();
	}

	// Loads answer on the frame after the request, once the caller has set ShowOnLoad and its actions.
	void Update()
	{
		List<GoogleMobileAdBanner> loaded = new List<GoogleMobileAdBanner>(loading);
		loading.Clear();
		foreach (GoogleMobileAdBanner banner in loaded)
			banner.Load();

		if (interstitialLoading)
		{
			interstitialLoading = false;
			interstitialLoaded = true;
			if (OnInterstitialLoaded != null) OnInterstitialLoaded();
		}
	}
}
