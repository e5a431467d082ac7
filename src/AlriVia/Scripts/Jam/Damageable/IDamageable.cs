/*
 * Contract for taking damage with a 2D knockback, where the result reports whether it was taken.
 */
using UnityEngine;

namespace AlriVia.Scripts.Jam.Damageable
{
    public interface IDamageable
    {
        public bool TryTakeDamage(int damage, Vector2 knockBack);
    }
}
