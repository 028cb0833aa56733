/*
 * Drives the player ship: a key press or a call from the tutorial aims the ship at the current
 * target and launches it with a relative force. Trigger and collision callbacks then decide
 * whether it lands on a target, returns to a timer or dies, and FixedUpdate moves it onto the
 * chosen point. Landing on a target copies that target's nextTargetPos, so the next launch aims
 * further along the chain. Outside the tutorial a death ends the game through GameManager; inside
 * it the ship is hidden, waits deathPause seconds and is restored. Bool fields set in one callback
 * record the cause of death so later methods pick the matching effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    [Tooltip("Spawn this effect fx when player dead")]
    public GameObject deadFx;

    [Tooltip("speed of player")]
    public float speed = 500;
    /// <summary>
    /// Current aim point; it must be set before the first Push because LookAtTarget reads its
    /// position, and FixedUpdate replaces it with NextTarget after each landing.
    /// </summary>
    [HideInInspector]
    public Transform target;
    
    private Rigidbody2D rig;
    private Animator anim;
    private bool caught = false;
    private bool moveBack;
    /// <summary>
    /// Set by any collision and consumed by the next Timer trigger, so the ship is pulled back to a
    /// timer at most once per bounce.
    /// </summary>
    private bool allowMoveBack;
    private Transform TimerTarget;
    /// <summary>
    /// The -90 degrees turns the ship's local up axis, along which Push applies its force, toward
    /// the target instead of its local right axis.
    /// </summary>
    private float offset = -90;
    private bool isFlying;
    private Transform NextTarget;
    [Header("Other")]
    public float hangTimeDuration;
    private float hangTimeAccumulator;
    /// <summary>
    /// Kept so tutorial spike-death recovery can send ResumeTarget to the same object that was told
    /// to Stop.
    /// </summary>
    private Collision2D currentPlayerTargetCollision;

    private bool tutorialSpikeDeath;
    private bool tutorialOutOfBoundsDeath;
    private bool deathTypeSpinOut;
    private bool deathTypeSpikeDeath;
    private bool deathTypeTimeOut;

    /// <summary>
    /// Seconds every tutorial death waits before the ship is shown and re-enabled.
    /// </summary>
    private float deathPause = 3f;

    /// <summary>
    /// Respawn point after a tutorial out-of-bounds death; startPosition is used while no target
    /// has been caught yet.
    /// </summary>
    private Transform lastCaughtTarget;
    private Vector3 startPosition;


    void Awake()
    {
       
    }

    /// <summary>
    /// Same launch as the key press in Update, but without the flying and game-state checks.
    /// </summary>
    public void keyDownFromTutorial()
    {
        
        Push();
        caught = false;
        moveBack = false;
    }

    void Start()
    {
        rig = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        startPosition = transform.position;
    }

    void Update()
    {
        // Launching only while resting and in Playing; clearing caught and moveBack stops
        // FixedUpdate from pulling the ship back onto its old point.
        if (Input.anyKeyDown && !isFlying && GameManager.CurrentState == GameManager.GameState.Playing)
        {
            Push();
            caught = false;
            moveBack = false;
        }

        // Level-up checks are polled every frame; the level string is parsed as an integer for the
        // animator, and int.Parse throws if it is not numeric.
        if (GameManager.Instance.didShipLevelUp())
        {
            anim.SetInteger("ShipLevel", int.Parse(GameManager.Instance.GetCurrentLevel()));
            anim.SetTrigger("ShipEvolve");
            anim.SetTrigger("ShipLevelUpFlash");
        }

        if (GameManager.Instance.didMusicLevelUp())
        {
            SoundManager.Instance.transitionToNextLevel();
        }

        Debug.DrawLine(transform.position, GetComponent<Rigidbody2D>().velocity, Color.red);
    }


    void Push()
    {
        // Aiming must come first, since AddRelativeForce pushes along the ship's current local up
        // axis.
        LookAtTarget();
        rig.AddRelativeForce(new Vector2(0, speed));
        isFlying = true;
        SoundManager.Instance.PlaySfx("sfx_jump", 0.2f);
    }

    /// <summary>
    /// Atan2 gives the angle from world +x, so a target straight above gives 90 degrees, and adding
    /// the -90 offset leaves rotation 0 with local up pointing at it.
    /// </summary>
    private void LookAtTarget()
    {

        Vector3 angle = target.position - transform.position;

        float rotation = Mathf.Atan2(angle.y, angle.x) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.AngleAxis(rotation + offset, Vector3.forward);
    }

    void FixedUpdate()
    {
        if (isFlying)
        {
            // Inside FixedUpdate Time.deltaTime returns the fixed step, so the accumulator counts
            // seconds in flight and is cleared whenever the ship rests.
            hangTimeAccumulator += Time.deltaTime;

            // This is the death by cowardice condition
            if (hangTimeAccumulator > hangTimeDuration)
            {
                DeathComesForUsAll();
                isFlying = false;

                FindObjectOfType<CameraFollow>().isLimited = false;
            }
        }
        else
        {
            hangTimeAccumulator = 0f;
        }

        if (caught)
        {
            // Moves at most 0.25 units per physics step without overshooting: a ship 1 unit away
            // covers 0.75, 0.5, 0.25, 0 in four steps and then snaps.
            transform.position = Vector3.MoveTowards(transform.position, target.position, 0.25f);

            if (Vector2.Distance(transform.position, target.position) < 0.1f)
            {
                transform.position = target.position;
                isFlying = false;
                caught = false;
                // A null NextTarget leaves the ship resting without re-aiming.
                target = NextTarget;

                if (target != null)
                    LookAtTarget();

                // Clears spin picked up from bounces so the ship rests at the rotation
                // LookAtTarget just set.
                gameObject.GetComponent<Rigidbody2D>().angularVelocity = 0;
            }
        }

        // Pulls the ship back to the timer it touched, snapping once within 0.1 units.
        if (moveBack && !tutorialSpikeDeath)
        {
            transform.position = Vector3.MoveTowards(transform.position, TimerTarget.position, 0.25f);

            if (Vector2.Distance(transform.position, TimerTarget.position) < 0.1f)
            {
                transform.position = TimerTarget.position;
                isFlying = false;
                moveBack = false;
            }
        }
        else if (moveBack && tutorialSpikeDeath)
        {
            // After a tutorial spike death the ship is pinned to the timer every step until the
            // recovery coroutine clears tutorialSpikeDeath.
            transform.position = new Vector2(TimerTarget.position.x, TimerTarget.position.y);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The Hit animation fires for every trigger, whatever its tag.
        anim.SetTrigger("Hit");
        if (other.gameObject.CompareTag("Target"))
        {
            if (GameManager.CurrentState == GameManager.GameState.Tutorial)
            {
                GameObject.FindGameObjectWithTag("TutorialCanvas").SendMessage("TutorialNextStep", SendMessageOptions.DontRequireReceiver);
                lastCaughtTarget = other.transform;
            }
            // Disabling the target's collider stops it from triggering again while the ship slides
            // onto it.
            other.gameObject.GetComponent<CircleCollider2D>().enabled = false;
            other.gameObject.SendMessage("Work", SendMessageOptions.DontRequireReceiver);
            NextTarget = other.gameObject.GetComponent<Target>().nextTargetPos;
            // Zeroed so physics velocity does not fight the MoveTowards slide in FixedUpdate.
            rig.velocity = Vector2.zero;
            caught = true;
                
        }
        else if (other.gameObject.CompareTag("Timer")&& allowMoveBack)
        {
            allowMoveBack = false;
            rig.velocity = Vector2.zero;
            TimerTarget = other.gameObject.transform;
            moveBack = true;

            other.gameObject.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);

        }
        else if (other.gameObject.CompareTag("DeadZone"))
        {
           deathTypeSpinOut = true;
            // Copied so the tutorial branch of DeathComesForUsAll can tell an out-of-bounds death
            // apart; that branch clears it after use.
            tutorialOutOfBoundsDeath = deathTypeSpinOut;
            AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_DEATH_SPINOUT);
            DeathComesForUsAll();
        }
        else if (other.gameObject.CompareTag("Dead"))
        {
            DeathComesForUsAll();
            FindObjectOfType<CameraFollow>().isLimited = false;
        }

    }

    /// <summary>
    /// Spikes and shields sit two levels below the object that receives messages, so Stop and
    /// SubtractPoint, which Target defines, go to the collider's grandparent.
    /// </summary>
    void OnCollisionEnter2D(Collision2D other)
    {
        currentPlayerTargetCollision = other;
        anim.SetTrigger("Hit");
        if (other.gameObject.CompareTag("Dead"))
        {
            AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_DEATH_SPIKE);
            tutorialSpikeDeath = true;
            DeathComesForUsAll();

            other.transform.parent.parent.SendMessage("Stop", other.gameObject, SendMessageOptions.DontRequireReceiver);

        }
        else
        {
            SoundManager.Instance.PlayRandomBounceSound();
            other.transform.parent.parent.SendMessage("SubtractPoint", SendMessageOptions.DontRequireReceiver);
        }

        // Set after every collision, deadly or not, which enables the next Timer trigger.
        allowMoveBack = true;
       
    }


    /// <summary>
    /// Casts 100 units along the current velocity against only the DeadZone layer; the shift turns
    /// the layer index into a one-bit mask.
    /// </summary>
    bool checkForSpinOut()
    {
        LayerMask layerMask = 1 << LayerMask.NameToLayer("DeadZone");

        Vector2 direction = GetComponent<Rigidbody2D>().velocity;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, 100, layerMask.value);

        if (hit)
        {
            Debug.Log("Hit something");
            return true;
        }

        return false;
    }


    /// <summary>
    /// In the tutorial the causes are checked in order: overstayed hang time first, then the
    /// out-of-bounds flag, and anything else is treated as a spike death.
    /// </summary>
    public void DeathComesForUsAll()
    {
        if (GameManager.CurrentState == GameManager.GameState.Tutorial)
        {
            if (hangTimeDuration < hangTimeAccumulator)
            {
                TutorialHangtimeDeath();
            }
            else if (tutorialOutOfBoundsDeath)
            {
                tutorialOutOfBoundsDeath = false;
                TutorialOutOfBoundsDeath();
            }
            else // it'll be a spikeDeath
            {
                TutorialSpikeDeath();
            }

        }
        else
        {
            Dead();
        }
    }




    public void Dead()
    {
        // The game-over request is made first; the effect below is chosen by the flags set when
        // the death was detected.
        anim.SetInteger("ShipLevel", 1); //reset to default always on death
        GameManager.Instance.GameOver();

        if (tutorialSpikeDeath)
        {
            Instantiate(deadFx, transform.position, Quaternion.identity);
            SoundManager.Instance.PlaySfx("sfx_spikeDeath");
            gameObject.SetActive(false);
        }
        else if (deathTypeSpinOut)
        {
            SoundManager.Instance.PlaySfx("sfx_bounceDeath");
            Hidden(true);
            enabled = false;
            Instantiate(deadFx, transform.position, Quaternion.identity);
        }
        else//timeout death
        {
            StartCoroutine(playTimeoutDeathFx());
        }

    }


    /// <summary>
    /// The sound plays at once and the ship vanishes 0.75 seconds later.
    /// </summary>
    IEnumerator playTimeoutDeathFx()
    {
        SoundManager.Instance.PlaySfx("sfx_timeoutDeath");
        yield return new WaitForSeconds(.75f);
        Hidden(true);
        enabled = false;
        Instantiate(deadFx, transform.position, Quaternion.identity);

    }

    /// <summary>
    /// Disabling this component stops Update and FixedUpdate, but the coroutine keeps running
    /// because the GameObject stays active.
    /// </summary>
    public void TutorialSpikeDeath()
    {
        SoundManager.Instance.PlaySfx("sfx_spikeDeath");
        Instantiate(deadFx, transform.position, Quaternion.identity);
        Hidden(true);
        enabled = false;
        StartCoroutine(ContinueTutorialAfterSpikeDeath());
    }

    /// <summary>
    /// After the pause the stopped object is resumed, the ship reappears, the spike flag is cleared
    /// so FixedUpdate stops pinning it, and it re-aims at its target.
    /// </summary>
    IEnumerator ContinueTutorialAfterSpikeDeath()
    {

        yield return new WaitForSeconds(deathPause);
        if (currentPlayerTargetCollision != null)
            currentPlayerTargetCollision.transform.parent.parent.SendMessage("ResumeTarget", currentPlayerTargetCollision.gameObject, SendMessageOptions.DontRequireReceiver);
        Hidden(false);
        enabled = true;
        if (tutorialSpikeDeath)
        {
            tutorialSpikeDeath = false;
        }
        LookAtTarget();

    }

    /// <summary>
    /// Both coroutines run at once: the ship hides after 0.75 seconds and reappears at deathPause,
    /// about 2.25 seconds later with the default 3, before the timer is reset.
    /// </summary>
    public void TutorialPlanetShrinkDeath(GameObject timer)
    {
        Timer currentTimer = timer.GetComponent<Timer>();
        StartCoroutine(playTimeoutDeathFx());
        StartCoroutine(ContinueTutorialAfterPlanetShrinkDeath(currentTimer));

    }

    IEnumerator ContinueTutorialAfterPlanetShrinkDeath(Timer currentTimer)
    {

        yield return new WaitForSeconds(deathPause);

        Hidden(false);

        enabled = true;

        currentTimer.ResetFromTutorialDeath();
    }

    public void TutorialHangtimeDeath()
    {
        Instantiate(deadFx, transform.position, Quaternion.identity);
        Hidden(true);
        enabled = false;
        StartCoroutine(ContinueTutorialAfterHangtimeDeath());
    }

    /// <summary>
    /// Clearing the accumulator and isFlying stops FixedUpdate from firing another hang-time death
    /// at once.
    /// </summary>
    IEnumerator ContinueTutorialAfterHangtimeDeath()
    {

        yield return new WaitForSeconds(deathPause);

        Hidden(false);

        enabled = true;

        hangTimeAccumulator = 0f;
        isFlying = false;

    }

    public void TutorialOutOfBoundsDeath()
    {
        SoundManager.Instance.PlaySfx("sfx_bounceDeath");
        Instantiate(deadFx, transform.position, Quaternion.identity);
        Hidden(true);
        enabled = false;

        StartCoroutine(ContinueAfterOoBDeath());

    }

    /// <summary>
    /// The ship is moved and its velocity zeroed before it is shown, so it does not reappear where
    /// it died.
    /// </summary>
    IEnumerator ContinueAfterOoBDeath()
    {

        yield return new WaitForSeconds(deathPause);

        transform.position = lastCaughtTarget != null ? lastCaughtTarget.position : startPosition;
        rig.velocity = Vector2.zero;

        Hidden(false);

        enabled = true;

        hangTimeAccumulator = 0f;
        isFlying = false;

    }

    /// <summary>
    /// Only child renderers are toggled, so the object stays active and its coroutines and
    /// colliders keep working.
    /// </summary>
    public void Hidden(bool isHidden)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.enabled = !isHidden;
        }
    }


    public void AnimationEventReached()
    {
        print("Animation event reached");
    }

}
