/*
 * Brings the serialized player back at the latest recorded spawn point. It calls ModifyHealth(4),
 * marks the player alive and points the Cinemachine camera at it. Spawn triggers move the point
 * through UpdateSpawnPoint.
 */
using AlriVia.Scripts.Core;
using Unity.Cinemachine;
using UnityEngine;


public class PlayerSpawner : Singleton<PlayerSpawner>
{
    [SerializeField] Player.Player playerMovement;
    [SerializeField] Transform currentSpawnPoint;
    [SerializeField] CinemachineCamera cameraToChange;

    private Player.Player currentPlayer;

    public void RespawnPlayer()
    {
        // The player is resolved on the first respawn.
        if (currentPlayer == null)
        {
            currentPlayer = playerMovement;
        }
        currentPlayer.bubblePower.ModifyHealth(4);

        currentPlayer.IsAlive = true;
        currentPlayer.transform.position = currentSpawnPoint.transform.position;
        cameraToChange.Follow = currentPlayer.transform;
        cameraToChange.LookAt = currentPlayer.transform;
    }

    public void UpdateSpawnPoint(Transform newSpawnPoint)
    {
        currentSpawnPoint = newSpawnPoint;
    }

}
