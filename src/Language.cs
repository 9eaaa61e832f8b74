/*
 * When translation is on, shows the French string in this object's Text, turning each "->" into a
 * line break.
 */
using UnityEngine;

public class Language : MonoBehaviour {

    public string french;

    public static bool translate = false;

    // Use this for initialization
    void Start () {
        if (translate)
        {
            french = french.Replace("->", "\n");
            GetComponent<UnityEngine.UI.Text>().text = french;
        }
	}
}
