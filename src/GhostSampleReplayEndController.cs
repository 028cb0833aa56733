/*
 * Colours this object's Image green when the replay raises a "begin" event and red when it raises
 * an "end" event.
 */
using GhostPlayerFeature;
using UnityEngine;
using UnityEngine.UI;

public class GhostSampleReplayEndController : MonoBehaviour
{
    private Image image;

    private void Start()
    {
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Handlers are registered only while the object is enabled, and OnDisable removes the same two
    /// handlers, so a disabled object receives no replay events.
    /// </summary>
    private void OnEnable()
    {
        GhostManager.replaying.Subscribe("begin", OnBeginEvent);
        GhostManager.replaying.Subscribe("end", OnEndEvent);
    }

    private void OnDisable()
    {
        GhostManager.replaying.Unsubscribe("begin", OnBeginEvent);
        GhostManager.replaying.Unsubscribe("end", OnEndEvent);
    }

    private void OnBeginEvent(EventEntry e)
    {
        image.color = new Color32(0, 180, 0, 255);
    }

    private void OnEndEvent(EventEntry e)
    {
        image.color = new Color32(180, 0, 0, 255);
    }
}
