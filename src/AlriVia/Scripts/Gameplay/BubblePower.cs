/*
 * Manages the player's bubble shots as a health value: each shot spends one charge, and charges
 * come back one at a time while below the maximum. Awake sets up a singleton and a pool of Bubble
 * instances. ShootBubble takes a bubble from the pool, places it at shootOrigin, mirrors it when
 * the player isn't facing right and starts its movement; ReleaseBubble hands it back to the pool.
 * Update recharges from lastRechargeTime, which ModifyHealth and RechargeBubbleLive both reset,
 * and flips shootOrigin to match the player's facing.
 */
using System;
using System.Collections.Generic;
using AlriVia.Scripts.Core.ObjectPool;
using Managers;
using UnityEngine;

namespace AlriVia.Scripts.Gameplay
{

    public class BubblePower : MonoBehaviour, IHealth
    {
        [SerializeField] private float shootForce = 10f;
        [SerializeField] private int maxBubbleLives = 3;
        [SerializeField] private float rechargeTime = 5f;
        [SerializeField] private Bubble bubblePrefab;
        [SerializeField] private GameObject shootOrigin;
        [SerializeField] private GameObject arrivalTarget;

        private Player.Player player;
        public static BubblePower Instance { get; private set; }

        public int CurrentHealth { get; private set; }

        private ObjectPoolManager<Bubble> bubblePool;

        private float lastRechargeTime;
        
        [SerializeField]
        private List<AudioClip> bubbleAudioClip;
        
        public event Action<int> OnHealthChanged;

        private void Awake()
        {
            // A second BubblePower destroys its own GameObject and returns before creating a pool,
            // so only the first instance stays reachable through Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            // New bubbles are created at the world origin, and each one taken from the pool is
            // reactivated and moved back to the origin before ShootBubble places it.
            bubblePool = new ObjectPoolManager<Bubble>(
                bubblePrefab,
                () =>
                {
                    var newBubble = Instantiate(bubblePrefab);
                    newBubble.transform.position = Vector3.zero;
                    return newBubble;
                },
                (bubble) =>
                {
                    bubble.gameObject.SetActive(true);
                    bubble.transform.position = Vector3.zero;
                });


            CurrentHealth = maxBubbleLives;
            
            Debug.Log($"Bubble Prefab: {bubblePrefab}");
            Debug.Log($"Prefab Position: {bubblePrefab.transform.position}");
        }
        
        private Bubble InitializeBubble(Bubble prefab)
        {
            Bubble newBubble = Instantiate(prefab);
            newBubble.transform.SetParent(null);
            return newBubble;
        }

        private void Start()
        {
            player = GetComponentInParent<Player.Player>();
        }

        private void Update()
        {
            
            if (CurrentHealth < maxBubbleLives)
            {
                // A lost charge (a shot or a hit) resets lastRechargeTime, as a recharge does, so each
                // restarts the wait. With rechargeTime 5 and a shot at t=10, charges return at 15, then 20.
                if (Time.time - lastRechargeTime >= rechargeTime)
                {
                    RechargeBubbleLive();
                }
            }
            
            // Scaling shootOrigin by -1 on x mirrors it and its children for any direction other
            // than Right.
            if (player.FacingDirection == Player.EDirection.Right)
            {
                shootOrigin.transform.localScale = Vector3.one;
            }
            else
            {
                shootOrigin.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            
        }

        public void ShootBubble()
        {
            // The shot needs at least one charge, so no bubble is taken or sound played at zero or
            // below.
            if (CurrentHealth <= 0) return;
            
            AudioManager.instance.PlayAudioClip(bubbleAudioClip[UnityEngine.Random.Range(0, bubbleAudioClip.Count)]);

            var bubble = bubblePool.Get();
            bubble.transform.SetParent(null);
            bubble.transform.position = shootOrigin.transform.position;
            bubble.SetOriginPosition(shootOrigin.transform.position);

            Debug.Log($"Bubble Instantiated Position: {bubble.transform.position}");
            // Pooled bubbles can keep velocity from an earlier use, so it is cleared before the
            // movement starts.
            bubble.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;

            // Handle direction mirroring
            if (player.FacingDirection != Player.EDirection.Right)
            {
                bubble.mirrorBubble = true;
                bubble.path.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            bubble.StartBubbleMovement();
            
            // The charge is spent last, and the negative amount also restarts the recharge wait.
            ModifyHealth(-1);
        }

        /// <summary>
        /// Bubbles are expected to come back here when they finish, so the pool can hand them out
        /// again.
        /// </summary>
        public void ReleaseBubble(Bubble bubble)
        {
            bubblePool.Release(bubble);
        }

        private void RechargeBubbleLive()
        {
            if (CurrentHealth < maxBubbleLives)
            {
                ModifyHealth(1);
                lastRechargeTime = Time.time; // Reset the recharge timer after a recharge
                Debug.Log("ricaico");
            }
        }
        
        public void ModifyHealth(int amount)
        {
            // The lower bound is -1, not 0. At 0 charges, a hit of -1 gives -1 and raises no
            // event; the next recharge brings it back to 0, and that event reports 0.
            CurrentHealth = Mathf.Clamp(CurrentHealth + amount, -1, maxBubbleLives);
            if (amount < 0)
            {
                lastRechargeTime = Time.time;
            }
            if (CurrentHealth >= 0)
            {
                OnHealthChanged?.Invoke(CurrentHealth);
            }
        }
    }
}
