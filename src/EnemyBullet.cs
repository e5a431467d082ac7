using UnityEngine;
using ObjectsPool;
using Projectiles;

public class EnemyBullet : BaseBullet
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down time inherited from BaseBullet. The bullet goes back to the pool once the
        // value drops below zero; exactly 0 waits one more frame.
        remainingTime -= Time.deltaTime;
        if (remainingTime < 0) DismissBullet();
    }

    public void DismissBullet()
    {
        ProjectilePool.Instance.ReturnBullet(this, BulletType.EnemyBullet);
    }


}
