using UnityEngine;

public class Coin : MonoBehaviour
{

    void OnTriggerEnter2D ()
    {
        // Each coin is worth 1, added to the money and the display by the race's GameManager.
        GameObject.Find("Manager").GetComponent<GameManager>().AddCoins(1);
        Destroy(gameObject);
    }
}
