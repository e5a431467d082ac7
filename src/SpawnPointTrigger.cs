/*
 * Hands newSpawnPoint to the spawner when an object tagged Player enters this trigger, so later
 * respawns use it.
 */
using UnityEngine;

public class SpawnPointTrigger : MonoBehaviour
{
    [SerializeField] PlayerSpawner spawner;
    [SerializeField] Transform newSpawnPoint;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            spawner.UpdateSpawnPoint(newSpawnPoint);
        }
    }
}
