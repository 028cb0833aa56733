/*
 * Pins this object to the target's height at x = 0 and z = 0, updating each frame or each physics
 * step as isFixedUpdate selects.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public GameObject target;
    public bool isFixedUpdate = true;

    void Start () {
		
	}
	
	void Update ()
    {
        if(!isFixedUpdate)
            transform.position = new Vector3(0, target.transform.position.y, 0);
    }

    private void FixedUpdate()
    {
       if(isFixedUpdate)
           transform.position = new Vector3(0, target.transform.position.y, 0);
    }
}
