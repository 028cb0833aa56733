/*
 * Consumes ScorePoint-tagged objects that reach this trigger and pulses the score display's
 * animation each time.
 */
using UnityEngine;

public class ScoreDisplay : MonoBehaviour
{
    public GameObject tmScoreDisplay;

    private Animator anim;

	// Use this for initialization
	void Start ()
    {
        anim = tmScoreDisplay.GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update ()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("ScorePoint"))
        {
            // Deactivating first takes the object out of physics at once, since Destroy only takes
            // effect at the end of the frame.
            other.gameObject.SetActive(false);
            Destroy(other.gameObject);

            // Play from normalized time 0 restarts the pulse even if it is already running.
            anim.Play("PulseScore", -1, 0f);
            anim.SetTrigger("PulseScore");
        }
    }
}
