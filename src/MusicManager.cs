/*
 * Cross-fades background music. SetMusic restarts the SwitchMusic coroutine, which eases volume to
 * 0 and swaps to the garage clip (0) or game clip (1). It then toggles the source off and on and
 * eases back to full volume.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour {

    public AudioClip garage;
    public AudioClip game;

    AudioSource source;

    // Use this for initialization
    void Start () {
	    source = GetComponent<AudioSource>();
    }


    public void SetMusic(int id)
    {
        // Stopping by name first cancels any fade still running, so two fades never fight over
        // volume.
        StopCoroutine("SwitchMusic");
        StartCoroutine("SwitchMusic", id);
    }

    public void SetVolume(float newVolume)
    {
        source.volume = newVolume;
    }

    IEnumerator SwitchMusic(int id)
    {
        while (source.volume != 0)
        {
            source.volume = Mathf.Lerp(source.volume, 0, Time.deltaTime * 4);
            // Lerp never lands exactly on 0, so this snap is what ends the loop.
            if (source.volume < 0.05f)
            {
                source.volume = 0;
            }
            yield return new WaitForEndOfFrame();
        }

        if (id == 0)
        {
            source.clip = garage;
        }
        else if (id == 1)
        {
            source.clip = game;
        }

        source.enabled = false;
        source.enabled = true;

        while (source.volume != 1)
        {
            source.volume = Mathf.Lerp(source.volume, 1, Time.deltaTime*2);
            if (source.volume > 0.95f)
            {
                source.volume = 1;
            }
            yield return new WaitForEndOfFrame();
        }

    }


}
