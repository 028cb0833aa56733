/*
 * Each frame, moves the object toward the transform given to moveTo at speed units per second and
 * stops exactly on it. Until moveTo is called, the object stays still.
 */
using UnityEngine;

public class Point : MonoBehaviour
{
    [Tooltip("units per second the gem flies at")]
    public float speed = 20f;

    private Transform target;

    public void moveTo(Transform target)
    {
        this.target = target;
    }

    void Update()
    {
        if (target != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
        }
    }
}
