/*
 * Damages the owning enemy when the player lands on it. When an object holding a GroundChecker
 * enters this trigger, the Player above that object is knocked back by force, and the owner gets a
 * TryTakeDamage call of 10000 with no direction.
 */
using AlriVia.Scripts.Jam.Damageable;
using Player;
using UnityEngine;

public class GiantWeakSpot : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Nemico associato al weakspot")]
    private Damageable enemyOwner;

    [SerializeField]
    [Tooltip("Forza che il giocatore viene respinto quando salta sulla testa")]
    private Vector2 force;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent<GroundChecker>(out GroundChecker groundChecker))
        {
            groundChecker.GetComponentInParent<Player.Player>().KnockBack(force.x, force.y);

            enemyOwner.TryTakeDamage(10000, Vector2.zero);
            Debug.Log("sono saltato");
        }
    }
}
