/*
 * Runs a level: tiles the Map object into eleven more copies, counts coins earned this run, and
 * handles pause, give up, return to the garage and ad requests. It reaches scene objects by name
 * and uses the persistent FPS Counter object's music and ads components.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour 
{
	GameObject map;
	public Text coinsDisplay;
	public GameObject pauseMenu;
    public static int newCoins = 0;

	// Use this for initialization
	void Start ()
	{
		map = GameObject.Find("Map");
		if(map == null) return;
		// Copies sit 500 apart, at x = 400, 900 and on up to 5400.
		for(int i = 1; i < 12; i++)
			Instantiate(map, new Vector3(i * 500 - 100, 0, 0), Quaternion.identity);
		newCoins = 0;
		// Adding zero only refreshes the money display.
		AddCoins(0);
		GameObject.Find("FPS Counter").GetComponent<MusicManager>().SetMusic(1);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !CarController.isDead) Pause();
	}

	public void AddCoins(int amount)
	{
		// Coins go into the saved total at once and into newCoins, which CarController turns into
		// XP.
		SaveLoad.money += amount;
		coinsDisplay.text = SaveLoad.money.ToString();
		newCoins += amount;
	}

	public void Pause()
	{
		Time.timeScale = 0;
		pauseMenu.SetActive(true);
		GameObject.Find("Dynamic camera").GetComponent<CameraController>().Blur(true);
		GameObject.Find("FPS Counter").GetComponent<MusicManager>().SetVolume(0.5f);
		GameObject.Find("Car").GetComponent<CarController>().ResetCamera();
	}

	public void GiveUp()
	{
		// Resume runs first so its time and blur reset come before Death turns blur back on.
		Resume();
		GameObject.Find("Car").GetComponent<CarController>().Death();
	}

	public void Resume()
	{
		Time.timeScale = 1;
		pauseMenu.SetActive(false);
		GameObject.Find("Dynamic camera").GetComponent<CameraController>().Blur(false);
		GameObject.Find("FPS Counter").GetComponent<MusicManager>().SetVolume(1);
	}

	public void Garage()
	{
		GameObject.Find("FPS Counter").GetComponent<MusicManager>().SetMusic(0);
		Application.LoadLevel(0);
	}

	public void TryLoadAd()
	{
		GameObject.Find("FPS Counter").GetComponent<AdsManager>().StartCoroutine("ShowAd");
	}
}
