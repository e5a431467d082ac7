using UnityEngine;

/// <summary>
/// Marks a respawn position: after Player.SetCheckpoint, ResetPlayerPosition moves the player to
/// this transform.
/// </summary>
public class Checkpoint : MonoBehaviour
{
}
