/*
 * Drives a door that swings open and shut about its own up axis. Interaction toggles an open flag,
 * Update eases the rotation toward the matching stored rotation every frame, and a locked door
 * first requires the interactor to carry the key item. Sounds play through an optional AudioSource
 * on the same object.
 */
using UnityEngine;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class DoorInteractable : InteractableBase
    {
        [SerializeField] private bool isLocked;
        [SerializeField] private string requiredKeyId;
        [SerializeField] private float openAngle = 90f;
        [SerializeField] private float openSpeed = 2f;
        [SerializeField] private AudioClip openSound;
        [SerializeField] private AudioClip closeSound;
        [SerializeField] private AudioClip lockedSound;

        private bool _isOpen;
        private AudioSource _audioSource;
        private Quaternion _closedRotation;
        private Quaternion _openRotation;

        protected override void Awake()
        {
            base.Awake();
            _audioSource = GetComponent<AudioSource>();
            _closedRotation = transform.rotation;
            // Both targets are fixed in Awake from the starting rotation, so the pose at load is
            // the closed pose; multiplying on the right applies openAngle as a yaw in the door's
            // local space.
            _openRotation = _closedRotation * Quaternion.Euler(0, openAngle, 0);
        }

        private void Update()
        {
            // Smoothly rotate door
            transform.rotation = Quaternion.Lerp(
                transform.rotation,
                _isOpen ? _openRotation : _closedRotation,
                Time.deltaTime * openSpeed
            );
        }

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            if (isLocked)
            {
                // Check for key
                var inventory = interactor.Transform.GetComponent<IInventory>();

                // With the key, this interaction only unlocks and returns success, without calling
                // the base start or opening the door; a later interaction opens it. Without an
                // inventory component or the key, it plays the locked sound and fails.
                if (inventory != null && inventory.HasItem(requiredKeyId))
                {
                    isLocked = false;
                    return InteractionResult.Succeeded("Door unlocked");
                }
                else
                {
                    PlaySound(lockedSound);
                    return InteractionResult.Failed("Door is locked");
                }
            }

            var result = base.OnInteractionStart(interactor);
            if (!result.Success) return result;

            _isOpen = !_isOpen;
            PlaySound(_isOpen ? openSound : closeSound);

            return result;
        }

        private void PlaySound(AudioClip clip)
        {
            if (_audioSource == null || clip == null) return;
            _audioSource.clip = clip;
            _audioSource.Play();
        }
    }
}
