/*
 * Controls one landing target: it spins its shield pieces, holds a random point value and reacts
 * to messages sent by the player. The player sends Work on landing, SubtractPoint on each bounce
 * and Stop on a spike hit, and ResumeTarget follows after a tutorial spike death. Work adds
 * whatever points remain, if above zero, to the score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Target : MonoBehaviour
{
    [Tooltip("random scale size")]

    public float minScale = 0.8f;
    public float maxScale = 1.2f;

    public Transform RotateLeft;
    public Transform RotateLeft2;
    public Transform RotateRight;
    public Transform RotateRight2;

    public float speedLMin = 100;
    public float speedLMax = 300;
    public float speedRMin = 100;
    public float speedRMax = 300;

    /// <summary>
    /// Child objects toggled by state: the outer ring until landing, the timer after it, and the
    /// points display outside the tutorial.
    /// </summary>
    public GameObject outerCircle, innerCircle, Timer, Circle, Flash, Points;

    private float speedLrand;
    private float speedRrand;

    /// <summary>
    /// Read by the player on landing to choose its next aim point.
    /// </summary>
    [HideInInspector]
    public Transform nextTargetPos;

    private Animator anim;
    private int points;

    void Awake()
    {
        // Points are hidden in the tutorial, and Work hides them once the target is reached.
        outerCircle.SetActive(true);
        Timer.SetActive(false);
        Flash.SetActive(false);
        Points.SetActive(GameManager.CurrentState != GameManager.GameState.Tutorial);

        setShieldImages();
    }


    // Use this for initialization
    void Start()
    {

        anim = GetComponent<Animator>();
        // The integer Random.Range excludes its upper bound, so each target starts worth 0 to 3
        // points.
        points = Random.Range(0, 4);
        anim.SetInteger("Point", points);
        anim.SetTrigger("Check");
        // Uniform scale picked between minScale and maxScale, 0.8 to 1.2 by default.
        transform.localScale = Vector3.one * Random.Range(minScale, maxScale);
        
        // Color the outer circle top/bottom
        Timer.GetComponent<SpriteRenderer>().color = ColorManager.Instance.outerCircle;
        // The timer takes the shared ring color at 0.2 alpha, so it shows faintly.
        Color c = Timer.GetComponent<SpriteRenderer>().color;
        c.a = 0.2f;
        Timer.GetComponent<SpriteRenderer>().color = c;

        // Color the center circle and halo next to the ring
        Circle.GetComponent<SpriteRenderer>().color = ColorManager.Instance.outerCircle;
        Flash.GetComponent<SpriteRenderer>().color = ColorManager.Instance.outerCircle;

        // Each target gets its own spin speeds in degrees per second.
        speedLrand = Random.Range(speedLMin, speedLMax);
        speedRrand = Random.Range(speedRMin, speedRMax);
    }

    /// <summary>
    /// Left pieces turn counter-clockwise and right pieces clockwise about the target's center; at
    /// 200 degrees per second with a 0.02 s step a piece turns 4 degrees per step.
    /// </summary>
    void FixedUpdate()
    {
        if (RotateLeft)
            RotateLeft.RotateAround(transform.position, Vector3.forward, speedLrand * Time.fixedDeltaTime);
        if (RotateLeft2)
            RotateLeft2.RotateAround(transform.position, Vector3.forward, speedLrand * Time.fixedDeltaTime);
        if (RotateRight)
            RotateRight.RotateAround(transform.position, Vector3.forward, -speedRrand * Time.fixedDeltaTime);
        if (RotateRight2)
            RotateRight2.RotateAround(transform.position, Vector3.forward, -speedRrand * Time.fixedDeltaTime);
    }

    public void Work()
    {
        outerCircle.SetActive(false);

        Timer.SetActive(true);
        anim.SetTrigger("Reach");
        Points.SetActive(false);
        // Bounces can drive points to zero or below, e.g. 2 points and three bounces leave -1, and
        // then nothing is scored.
        if (points > 0)
        {
            GameManager.Score += points;
            if (GhostPlayerFeature.GhostManager.recording.isRecording)
            {
                Debug.Log("UTDS: Target: sending score event " + points + " points to ghost manager");
                GhostPlayerFeature.GhostManager.recording.SendEvent ("score", points);
            }

            SpawnPointCollectEffect(points);

            SoundManager.Instance.PlaySfx("sfx_score_combo",.3f);
        }
        else
        {
            SoundManager.Instance.PlaySfx("sfx_land", 0.1f);

        }
    }

    private void SpawnPointCollectEffect(int scoredPoints)
    {
        GameManager.Instance.CollectGemsAnimation(scoredPoints, this);
    }

    public void SubtractPoint()
    {
        anim.SetTrigger("Subtract");
        // Every bounce costs one point, with no lower limit.
        points--;
    }

    public void Stop(GameObject hitted)
    {
        // Disabling this component halts the FixedUpdate rotation while the hit piece blinks.
        enabled = false;
        StartCoroutine(BlinkEffect(.1f, hitted));
        // Setting the flag after starting the coroutine still works, because the coroutine waits
        // 0.1 s before it first reads the flag.
        blinkEffectEnabled = true;
    }

    /// <summary>
    /// Clears the blink loop and restores full alpha right away, since a running blink may have
    /// left the piece at half alpha.
    /// </summary>
    public void ResumeTarget(GameObject hitted)
    {
        blinkEffectEnabled = false;
        Color c = hitted.GetComponent<SpriteRenderer>().color;
        c.a = 1f;
        hitted.GetComponent<SpriteRenderer>().color = c;
        enabled = true;
    }

    bool blinkEffectEnabled;

    /// <summary>
    /// Each pass dims to 0.5 alpha, restores full alpha and restarts itself while
    /// blinkEffectEnabled is set, giving one blink per 0.2 seconds.
    /// </summary>
    IEnumerator BlinkEffect(float time, GameObject obj)
    {
        yield return new WaitForSeconds(time);
        Color mColor = obj.GetComponent<SpriteRenderer>().color;
        mColor.a = .5f;
        obj.GetComponent<SpriteRenderer>().color = mColor;

        yield return new WaitForSeconds(time);
        mColor.a = 1f;
        obj.GetComponent<SpriteRenderer>().color = mColor;

        if (blinkEffectEnabled)
        {
            StartCoroutine(BlinkEffect(.1f, obj));
        }
    }
        
    void setShieldImages()
    {
        // Level "1" keeps the prefab's shield sprites; other levels swap each present shield for
        // the sprite GameManager returns for its current sprite's name.
        if (GameManager.Instance.GetCurrentLevel() == "1")
        {
            return;
        }

        if (RotateLeft) {
            Sprite oldSprite = RotateLeft.GetComponent<SpriteRenderer>().sprite;
            RotateLeft.GetComponent<SpriteRenderer>().sprite = GameManager.Instance.GetShieldSpriteForName(oldSprite.name);
        }

        if (RotateLeft2)
        {
            Sprite oldSprite = RotateLeft2.GetComponent<SpriteRenderer>().sprite;
            RotateLeft2.GetComponent<SpriteRenderer>().sprite = GameManager.Instance.GetShieldSpriteForName (oldSprite.name);
        }

        if (RotateRight)
        {
            Sprite oldSprite = RotateRight.GetComponent<SpriteRenderer>().sprite;
            RotateRight.GetComponent<SpriteRenderer>().sprite = GameManager.Instance.GetShieldSpriteForName (oldSprite.name);
        }

        if (RotateRight2)
        {
            Sprite oldSprite = RotateRight2.GetComponent<SpriteRenderer>().sprite;
            RotateRight2.GetComponent<SpriteRenderer>().sprite = GameManager.Instance.GetShieldSpriteForName (oldSprite.name);
        }
    }
}
