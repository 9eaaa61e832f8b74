/*
 * Tracks whether a Unity ad can be shown and shows it on request. Start initializes ads and runs
 * LoadAd, which polls every frame until an ad is ready. ShowAd plays the ad and then restarts
 * LoadAd, and a finished view doubles the car's XP.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {

	public static bool adReady = false;

	// Use this for initialization
	void Start ()
	{
		if(!Advertisement.isInitialized) Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		StartCoroutine("LoadAd");
	}

	IEnumerator LoadAd()
	{
		adReady = false;
		while(!Advertisement.isReady()) yield return 0;
		adReady = true;
	}

	IEnumerator ShowAd()
	{
		if(adReady)
		{
			// Game time is frozen while the ad plays, and the loop below waits for it to end
			// before restoring normal speed.
			Time.timeScale = 0;
			ShowOptions options = new ShowOptions { resultCallback = AdCallbackhandler }; 
			Advertisement.Show (null, options);
			while(Advertisement.isShowing) yield return 0;
			Time.timeScale = 1;
		}
		StartCoroutine("LoadAd");
	}

	void AdCallbackhandler(ShowResult result)
	{
		if(result == ShowResult.Finished) 
			GameObject.Find("Car").GetComponent<CarController>().DoubleXP();
	}
}
