/*
 * Moves a pooled onomatopoeia sprite between two path points along an animation curve, then spawns
 * an explosion effect and hands itself back to OnomatopoeiaPower's pool. OnEnable picks a random
 * index each time the object becomes active. StartOnomatopeaMove uses that index to choose a
 * matching sprite and effect prefab. ReturnBullet must run after StartOnomatopeaMove, because it
 * instantiates the chosen effect.
 */
using System.Collections;
using System.Collections.Generic;
using Player;
using UnityEngine;

public class Onomatopoeia : MonoBehaviour
{

    [SerializeField] private float onomatopeiaLifeTime;    
    
    public bool mirrorOnomatopeia;


    [Header("Path")]
    public GameObject path;
    [SerializeField] private List<GameObject> pathPoints;

    [Header("Types")]
    [SerializeField] private List<Sprite> onomatopoeiaSprites;
    [SerializeField] private List<GameObject> esplosionsPrefabs;

    private int randomIndex;

    [SerializeField] private SpriteRenderer spriteRendere;
    private GameObject currentExplosionVfx;


    private Player.Player player;
    private Coroutine bulletCourotine;




    [SerializeField] private AnimationCurve AnimationCurve;


    private void Start()
    {
        player = GetComponent<Player.Player>();
    }

    private void OnEnable()
    {
        // The same index reads both the sprite list and the effect list, so the two lists must be
        // the same length and must not be empty.
        randomIndex = Random.Range(0, onomatopoeiaSprites.Count);
    }

    private IEnumerator OnomatopeiaMove()
    {
        // The endpoints are read only once, so the path's flip, which the shooter sets, must be in
        // place before the move starts.
        Vector3 start = pathPoints[0].transform.position;
        Vector3 finish = pathPoints[1].transform.position;
        float timer = 0;

        while (timer <= onomatopeiaLifeTime)
        {
            // For a 0.5 s lifetime and a timer of 0.25, the curve is evaluated at 0.5, and its
            // output sets the blend between start and finish.
            float time = timer / onomatopeiaLifeTime;
            transform.position = Vector3.Lerp(start, finish, AnimationCurve.Evaluate(time));
            timer += Time.deltaTime;

            yield return new WaitForFixedUpdate();
        }

        ReturnBullet();
    }
    
    private void CreateVfx()
    {
        GameObject vfx = Instantiate(currentExplosionVfx);
        vfx.transform.position= transform.position;
        Destroy(vfx, 3);
    }

    public void StartOnomatopeaMove()
    {
        bulletCourotine = StartCoroutine(OnomatopeiaMove());

        SetOnomatopea(onomatopoeiaSprites[randomIndex], esplosionsPrefabs[randomIndex]);
    }

    private void SetOnomatopea(Sprite sprite, GameObject fvxPrefab)
    {
        spriteRendere.sprite = sprite;
        currentExplosionVfx = fvxPrefab;
    }


    public void ReturnBullet()
    {
        CreateVfx();

        if (mirrorOnomatopeia)
        {
            mirrorOnomatopeia = false;
        }

        if (bulletCourotine != null)
        {
            StopCoroutine(bulletCourotine);
        }

        bulletCourotine = null;

        OnomatopoeiaPower.Instance.ReleaseOnomatopeia(this);
    }
}
