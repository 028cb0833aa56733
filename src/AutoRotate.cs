/*
 * Spins this object about the z axis at speed degrees per second.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour {
    public float speed = 200;

	void Update () {
        transform.Rotate(Vector3.forward, speed * Time.deltaTime);
	}
}
