/*
 * Keeps the camera trailing the player in fixed steps, raised by offsetY and optionally clamped
 * horizontally, and ties two particle systems and a zoom to GameManager's state. Start must find
 * the Player first, since every step reads its position.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

    [Tooltip("the X distance of the Player and Camera")]
    public float offsetY = 3f;
    [Tooltip("How smooth the camera follow the player, lower is better")]
    public float smooth = 0.1f;
    public bool isLimited = true;

    [Tooltip("Limited positon left")]
    public float limitedLeft;
    [Tooltip("Limited positon right")]
    public float limitedRight = 100f;

    private Transform player;
    private float playerX;
    private float playerY;
    private Camera cam;
    public ParticleSystem pe1;
    public ParticleSystem pe2;


    void Start () {
        player = FindObjectOfType<Player>().transform;
        cam = GetComponent<Camera>();
        
    }

    private void FixedUpdate()
    {
        // With clamping on, a player at x = 120 and the default right limit of 100 leaves the
        // camera at 100.
        if (isLimited)
            playerX = Mathf.Clamp(player.position.x, limitedLeft, limitedRight);
        else
            playerX = player.position.x;

        playerY = player.position.y + offsetY;
        // Each step closes the fraction smooth of the remaining gap, so 0.1 moves a tenth of the
        // way, keeping the camera's own z.
        transform.position = Vector3.Lerp(transform.position, new Vector3(playerX, playerY, transform.position.z), smooth);
        if (GameManager.CurrentState == GameManager.GameState.Dead)
        {
            // After death the orthographic size eases toward 3.5 at the same rate.
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, 3.5f, smooth);
        }
        if(GameManager.CurrentState == GameManager.GameState.Playing && pe1 != null)
        {
            if(pe1.isStopped || pe1.isPaused)
                pe1.Play();
        }
        if (GameManager.CurrentState == GameManager.GameState.Playing && pe2 != null)
        {
            if (pe2.isStopped || pe2.isPaused)
                pe2.Play();
        }
        // Outside Playing both effects are stopped, and they restart once play resumes.
        if (GameManager.CurrentState != GameManager.GameState.Playing && pe1 != null)
        {
            if (pe1.isPlaying)
                pe1.Stop();
        }
        if (GameManager.CurrentState != GameManager.GameState.Playing && pe2 != null)
        {
            if (pe2.isPlaying)
                pe2.Stop();
        }
    }
}
