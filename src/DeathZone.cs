/*
 * Respawns the player through the assigned spawner when an object tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
    [SerializeField] private PlayerSpawner spawner;

    public void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            spawner.RespawnPlayer();
        }
    }
}
