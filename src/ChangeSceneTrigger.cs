/*
 * Fires tutorialEnd when a collider whose object or one of its parents holds a Player enters this
 * 2D trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class ChangeSceneTrigger : MonoBehaviour
{
    public UnityEvent tutorialEnd;
    private void OnTriggerEnter2D(Collider2D collision)
    {  
        if (collision.gameObject.GetComponentInParent<Player.Player>() != null)
        {
            tutorialEnd?.Invoke();
        }
    }
}
