/*
 * Counts down while the game is Playing or in the Tutorial, and kills the player when time runs
 * out with the ship still on this planet. Restart, reached from OnEnable, Reset and
 * ResetFromTutorialDeath, rearms the count and restores the starting scale. The duration is
 * fetched on the first counted frame, from TargetManager or, when it is absent, from
 * GlobalValue.timerBase. With ShrinkPlanet(true), the object scales down linearly to nothing over
 * that duration.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    private bool shrink;
    private bool counting;
    private float duration;
    private float elapsed;
    private Vector3 originalScale;

    void Awake()
    {
        originalScale = transform.localScale;
    }

    // the Timer child is switched on when the ship lands
    void OnEnable()
    {
        Restart();
    }

    public void ShrinkPlanet(bool shrink)
    {
        this.shrink = shrink;
    }

    // sent by Player when the ship bounces back onto the planet
    void Reset()
    {
        Restart();
    }

    public void ResetFromTutorialDeath()
    {
        Restart();
    }

    private void Restart()
    {
        counting = true;
        duration = 0f;
        elapsed = 0f;
        transform.localScale = originalScale;
    }

    void Update()
    {
        GameManager.GameState state = GameManager.CurrentState;
        if (!counting || (state != GameManager.GameState.Playing && state != GameManager.GameState.Tutorial))
        {
            return;
        }

        if (duration <= 0f)
        {
            duration = TargetManager.instance != null ? TargetManager.instance.getTimerDuration() : GlobalValue.timerBase;
        }

        elapsed += Time.deltaTime;
        if (shrink)
        {
            // With a duration of 2.5 and 1 second elapsed, the scale is 0.6 of the original.
            // Clamp01 holds it at zero once elapsed passes the duration.
            transform.localScale = originalScale * Mathf.Clamp01(1f - elapsed / duration);
        }

        if (elapsed >= duration)
        {
            // Cleared first so that TimeUp runs once per restart, even when the ship is away and
            // nothing happens.
            counting = false;
            TimeUp(state);
        }
    }

    private void TimeUp(GameManager.GameState state)
    {
        Player player = FindObjectOfType<Player>();
        if (player == null || !ShipOnPlanet(player.transform))
        {
            return;
        }

        if (state == GameManager.GameState.Tutorial)
        {
            player.TutorialPlanetShrinkDeath(gameObject);
        }
        else
        {
            player.DeathComesForUsAll();
        }
    }

    // within the ring's radius at its full size
    private bool ShipOnPlanet(Transform ship)
    {
        // Uses the full starting scale rather than the shrunk one, and only x scales. For example,
        // collider radius 0.5, own scale 2 and parent scale 1.5 give a radius of 1.5.
        float radius = GetComponent<CircleCollider2D>().radius * Mathf.Abs(originalScale.x);
        if (transform.parent != null)
        {
            radius *= Mathf.Abs(transform.parent.lossyScale.x);
        }
        return Vector2.Distance(ship.position, transform.position) <= radius;
    }
}
