/*
 * On trigger entry, damages a Damageable on the hit layer with knockback pointing away from this
 * object, then raises OnHit.
 */
using UnityEngine;
using UnityEngine.Events;
using AlriVia.Scripts.Jam.Damageable;

public class PlayerDamager : MonoBehaviour
{
    [SerializeField]
    private int damage ;
    [SerializeField]
    private Vector2 knockBack;

    [SerializeField]
    private LayerMask maskToHit;
    public UnityEvent OnHit;
    public void OnTriggerEnter2D(Collider2D other)
    {
        Damageable damageable = other.GetComponent<Damageable>();
        if(damageable!=null)
        {
             
            // Turns the mask into one layer index, e.g. value 256 gives log2 = 8, so only objects
            // on layer 8 pass.
            if (damageable.gameObject.layer == Mathf.RoundToInt(Mathf.Log(maskToHit.value, 2)))
            {
				Debug.Log("Colpito");
				// Calcola la direzione del knockback in base alla posizione relativa
				Vector2 direction = (damageable.transform.position - transform.position).normalized;
				// Knockback x keeps its sign for targets to the right; otherwise, including
				// directly above or below, it is mirrored.
				if (direction.x > 0)
				{
					damageable.TryTakeDamage(damage, knockBack);
				}
				else
				{
					damageable.TryTakeDamage(damage, new Vector2(-knockBack.x, knockBack.y));
				}
                OnHit?.Invoke();
			}	
		} 
	}
}
