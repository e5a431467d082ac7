/*
 * Keeps a single reachable instance that fires pooled onomatopoeia projectiles from a shoot
 * origin. Awake builds the pool. ShootOnomatopeia takes an object from it, places it, orients it
 * by the player's facing and starts its move. The projectile later calls ReleaseOnomatopeia to
 * give itself back.
 */
using AlriVia.Scripts.Core.ObjectPool;
using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.InputSystem;

public class OnomatopoeiaPower : MonoBehaviour
{
    [SerializeField] private Onomatopoeia onomatopeiaPrefab;
    [SerializeField] private GameObject shootOrigin;

    private Player.Player player;

    private ObjectPoolManager<Onomatopoeia> onomatopoeiaPool;

    [SerializeField] private List<AudioClip> punchAudioClip;

    public static OnomatopoeiaPower Instance { get; private set; }

    private void Awake()
    {
        // A second instance destroys its own object and returns before building a pool, so the
        // first one stays as Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;


        onomatopoeiaPool = new ObjectPoolManager<Onomatopoeia>(
                                        onomatopeiaPrefab,
                                        () =>
                                        {
                                            // A new instance is created at the world origin. The
                                            // get callback reactivates it and resets its position,
                                            // and ShootOnomatopeia then overrides that position.
                                            Onomatopoeia onomatopea = Instantiate(onomatopeiaPrefab);
                                            onomatopea.transform.position = Vector3.zero;
                                            return onomatopea;
                                        },
                                        (onomatopoeia) =>
                                        {
                                            onomatopoeia.gameObject.SetActive(true);
                                            onomatopoeia.transform.position = Vector3.zero;
                                        },
                                        null, null, 10, 100
                                        );
        Debug.Log($"Onomatopea Prefab: {onomatopeiaPrefab}");  
        Debug.Log($"Prefab Position: {onomatopeiaPrefab.transform.position}");





    }

    private Onomatopoeia InitializeOnomatopeia(Onomatopoeia prefab)
    {

        Onomatopoeia obj = Instantiate(prefab);
        obj.transform.SetParent(null);
        return obj;

    }



    // Start is called before the first frame update
    void Start()
    {
        // The player is found in Start, so ShootOnomatopeia must not run before this object's
        // Start.
        player = GetComponentInParent<Player.Player>();
    }

    // Update is called once per frame
    void Update()
    {

    }



    public void ShootOnomatopeia()
    {
        // The integer Random.Range excludes its upper bound, so any clip can play, but the list
        // must not be empty.
        Managers.AudioManager.instance.PlayAudioClip(punchAudioClip[Random.Range(0, punchAudioClip.Count)]);

        Onomatopoeia onomatopeia = onomatopoeiaPool.Get();
        onomatopeia.transform.SetParent(null);
        onomatopeia.transform.position = shootOrigin.transform.position;
        Debug.Log($"Bubble Instantiated Position: {onomatopeia.transform.position}");


        // Pooled objects keep their earlier state, so velocity is cleared before reuse.
        onomatopeia.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;

        // Both branches set the path scale, because a reused object keeps its last flip. The
        // mirror flag is only ever set here, and the projectile's ReturnBullet clears it again.
        if (player.FacingDirection != EDirection.Right)
        {
            onomatopeia.mirrorOnomatopeia = true;
            onomatopeia.path.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            onomatopeia.path.transform.localScale = new Vector3(1, 1, 1);
        }

        onomatopeia.StartOnomatopeaMove();

    }

    public void ReleaseOnomatopeia(Onomatopoeia onomatopoeia)
    {
        onomatopoeiaPool.Release(onomatopoeia);
    }



}
