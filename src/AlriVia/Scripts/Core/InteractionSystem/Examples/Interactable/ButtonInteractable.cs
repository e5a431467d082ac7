/*
 * Turns the shared interaction hooks into a push button. Awake forces single-shot interaction, a
 * successful start fires the pressed event, every end fires the released event, and hover enter
 * and exit swap the mesh between two materials.
 */
using UnityEngine;
using UnityEngine.Events;
using AlriVia.Scripts.Core.InteractionSystem.Interfaces;

namespace AlriVia.Scripts.Core.InteractionSystem.Examples.Interactable
{
    public class ButtonInteractable : InteractableBase
    {
        [SerializeField] private UnityEvent onButtonPressed;
        [SerializeField] private UnityEvent onButtonReleased;
        [SerializeField] private Material highlightMaterial;
        [SerializeField] private Material defaultMaterial;

        private MeshRenderer _meshRenderer;

        protected override void Awake()
        {
            base.Awake();
            _meshRenderer = GetComponent<MeshRenderer>();
            config.type = InteractionType.Single;
        }

        public override InteractionResult OnInteractionStart(IInteractor interactor)
        {
            // The pressed event fires only when the base start reports success, so a rejected
            // press stays silent.
            var result = base.OnInteractionStart(interactor);
            if (result.Success)
            {
                onButtonPressed?.Invoke();
            }

            return result;
        }


        public override void OnInteractionEnd(IInteractor interactor)
        {
            base.OnInteractionEnd(interactor);
            // Released is fired on every end call, with no check that a press succeeded before it.
            onButtonReleased?.Invoke();
        }

        public override void OnInteractionHover(IInteractor interactor)
        {
            base.OnInteractionHover(interactor);
            if (highlightMaterial != null && _meshRenderer != null)
            {
                _meshRenderer.material = highlightMaterial;
            }
        }

        public override void OnInteractionHoverEnd(IInteractor interactor)
        {
            base.OnInteractionHoverEnd(interactor);
            // Hover end restores defaultMaterial, not whatever the renderer had before
            // highlighting; if defaultMaterial is unset, the highlight stays.
            if (defaultMaterial != null && _meshRenderer != null)
            {
                _meshRenderer.material = defaultMaterial;
            }
        }
    }
}
