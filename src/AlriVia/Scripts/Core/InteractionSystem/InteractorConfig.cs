/*
 * Inspector-editable detection and input settings for an interactor: overlap radius, ray length,
 * layers, keys and tags.
 */
using UnityEngine;

namespace AlriVia.Scripts.Core.InteractionSystem
{
    [System.Serializable]
    public class InteractorConfig
    {
        public float detectionRadius = 3f;
        /// <summary>
        /// -1 sets every bit of the mask, so all layers are searched until it is narrowed.
        /// </summary>
        public LayerMask interactableLayers = -1;
        public string[] interactorTags = System.Array.Empty<string>();

        public KeyCode primaryInteractionKey = KeyCode.E;
        public KeyCode secondaryInteractionKey = KeyCode.Q;
        public bool useCustomInput = false;

        public float raycastDistance = 5f;
        public bool usePhysicsOverlap = true;
        public QueryTriggerInteraction triggerInteraction;
    }
}
