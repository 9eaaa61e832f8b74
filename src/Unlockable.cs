/*
 * Disables this button and shows its required level while level exceeds MenuManager.xpLevel;
 * otherwise destroys its first two children.
 */
using UnityEngine;
using UnityEngine.UI;

public class Unlockable : MonoBehaviour {

	public int level = 2;

	// Use this for initialization
	void Start () {
		// Equal levels count as unlocked.
		if(level > MenuManager.xpLevel) {
			GetComponent<Button>().interactable = false;
			transform.FindChild("Level").GetComponent<Text>().text = level.ToString();
		}else {
			Destroy(transform.GetChild(0).gameObject);
			Destroy(transform.GetChild(1).gameObject);
		}
	}
}
