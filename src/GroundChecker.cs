using Player;
using UnityEngine;

/// <summary>
/// Marker component: GiantWeakSpot recognises a stomp by finding one on the entering collider.
/// </summary>
public class GroundChecker : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
