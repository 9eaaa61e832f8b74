/*
 * Keeps one persistent object across scenes that shows a smoothed frame rate, caps it at 60 and
 * loads saved data once; later copies destroy themselves. It also loads the Player scene
 * additively into every level except 0.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour 
{
    float deltaTime = 0.016667f;
	float lastFps;
	static GameObject instance;

	void Start()
	{
		if(instance == null)
		{
			instance = this.gameObject;
			DontDestroyOnLoad(this.gameObject);
			StartCoroutine("CalculateFPS");
			Application.targetFrameRate = 60;
			SaveLoad.Load();
		}
		else Destroy(this.gameObject);
	}
    
    void Update()
    {
		// Moving average of unscaled frame time, so pausing with timeScale 0 leaves the reading
		// intact.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		transform.position = Camera.main.transform.position;
    }
    
    void OnGUI()
    {
		GUI.Label(new Rect(Screen.width - 64, Screen.height - 24, 64, 32), lastFps.ToString() + " FPS");
    }

	IEnumerator CalculateFPS ()
	{
		while(true)
		{
			lastFps = Mathf.Round(Mathf.Lerp(lastFps, 1.0f / deltaTime, 0.5f));
			yield return new WaitForSeconds(0.25f);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if(level != 0) Application.LoadLevelAdditive("Player");
	}
}
