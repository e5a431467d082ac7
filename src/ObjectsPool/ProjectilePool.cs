using AlriVia.Scripts.Core;
using AlriVia.Scripts.Core.ObjectPool;
using UnityEngine;

namespace ObjectsPool
{
    /// <summary>
    /// Pools the enemies' bullets: EnemyShoot takes them and EnemyBullet gives itself back.
    /// </summary>
    public class ProjectilePool : Singleton<ProjectilePool>
    {
        [SerializeField] private EnemyBullet bulletPrefab;

        private ObjectPoolManager<EnemyBullet> _enemyBulletPool;

        /// <summary>
        /// The pool uses ObjectPoolManager's defaults: Instantiate the prefab, activate on get,
        /// deactivate on release.
        /// </summary>
        protected override void OnSingletonSetup()
        {
            _enemyBulletPool = new ObjectPoolManager<EnemyBullet>(bulletPrefab);
        }

        public EnemyBullet GetBullet()
        {
            return _enemyBulletPool.Get();
        }

        /// <summary>
        /// Only enemy bullets are pooled here; bubbles go back to BubblePower.
        /// </summary>
        public void ReturnBullet(EnemyBullet bullet, BulletType type)
        {
            if (type != BulletType.EnemyBullet) return;
            _enemyBulletPool.Release(bullet);
        }
    }
}
