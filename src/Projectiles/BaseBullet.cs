using UnityEngine;

namespace Projectiles
{
public abstract class BaseBullet : MonoBehaviour
{
    [SerializeField] [Tooltip("Tempo impiegato prima che il proiettile scompaia")]
    protected float bulletLifeTime = 5f;

    // Tempo rimanente per il proiettile
    protected float remainingTime;

    // Metodo da chiamare per inizializzare il proiettile
    public void InitializeBullet()
    {
        // Called again when the bullet is reused, so the lifetime countdown always restarts from
        // the full configured value.
        remainingTime = bulletLifeTime;
    }
}
}
