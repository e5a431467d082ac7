/*
 * Makes a rigidbody follow the interactor that picked it up. A successful start records the
 * carrier and switches the body to kinematic without gravity. FixedUpdate eases it toward a point
 * offset in the carrier's local space and turns it toward the carrier's rotation, and ending the
 * interaction drops it back into normal physics.
 */
using UnityEngine;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class CarryInteractable : InteractableBase
    {
        [SerializeField] private float followSpeed = 8f;
        [SerializeField] private float rotationSpeed = 100f;
        [SerializeField] private Vector3 carryOffset = new Vector3(0f, 1f, 1f);

        private Rigidbody _rb;
        private bool _isBeingCarried;
        private Transform _carrier;

        protected override void Awake()
        {
            base.Awake();
            _rb = GetComponent<Rigidbody>();
            config.type = InteractionType.Continuous;
        }

        private void FixedUpdate()
        {
            if (!_isBeingCarried || _carrier == null) return;

            // Calculate target position
            var targetPosition = _carrier.TransformPoint(carryOffset);
            // The lerp factor is a share of the remaining gap per physics step: followSpeed 8 with
            // a 0.02 s step gives 0.16, so each step closes 16% of the distance and the body eases
            // in without ever fully arriving.
            var newPosition = Vector3.Lerp(
                _rb.position,
                targetPosition,
                followSpeed * Time.fixedDeltaTime
            );

            // Move the object
            _rb.MovePosition(newPosition);

            // Calculate target rotation
            var targetRotation = _carrier.rotation;
            // RotateTowards caps the turn per step in degrees: rotationSpeed 100 with a 0.02 s
            // step allows at most 2 degrees per step.
            var newRotation = Quaternion.RotateTowards(
                _rb.rotation,
                targetRotation,
                rotationSpeed * Time.fixedDeltaTime
            );

            // Rotate the object
            _rb.MoveRotation(newRotation);
        }

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            var result = base.OnInteractionStart(interactor);
            if (!result.Success) return result;

            _isBeingCarried = true;
            _carrier = interactor.Transform;
            // Kinematic keeps collisions and gravity from pulling against the MovePosition and
            // MoveRotation calls in FixedUpdate.
            _rb.isKinematic = true;
            _rb.useGravity = false;

            return result;
        }

        public override void OnInteractionEnd(IInteractor interactor)
        {
            base.OnInteractionEnd(interactor);

            _isBeingCarried = false;
            _carrier = null;
            // The body returns to non-kinematic with gravity, however it was set up before the
            // carry.
            _rb.isKinematic = false;
            _rb.useGravity = true;
        }
    }
}
