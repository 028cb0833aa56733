/*
 * When a Timer-tagged collider enters this trigger, the whole object that holds that timer, its
 * parent, is destroyed.
 */
using UnityEngine;

public class RemoveTarget : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Timer"))
        {
            Destroy(other.transform.parent.gameObject);
        }
    }
}
