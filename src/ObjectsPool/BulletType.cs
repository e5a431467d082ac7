/*
 * Two projectile kinds, enemy bullet and bubble, numbered 0 and 1 by declaration order.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ObjectsPool
{
    public enum BulletType
    {
        EnemyBullet,
        Bubble
    }   
}
