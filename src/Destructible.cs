/*
 * On its first collision, disables its box collider, enables each child's circle collider and
 * dynamic body, then removes itself so this happens once.
 */
using UnityEngine;

public class Destructible : MonoBehaviour
{

    void OnCollisionEnter2D ()
    {
        GetComponent<BoxCollider2D>().enabled = false;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<CircleCollider2D>().enabled = true;
            transform.GetChild(i).GetComponent<Rigidbody2D>().isKinematic = false;
        }

        Destroy(this);
    }
}
