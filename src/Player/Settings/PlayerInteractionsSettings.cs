using System;
using UnityEngine;

namespace Player.Settings
{
    /// <summary>
    /// Circle cast used by TryInteract: its radius, how far it reaches and the layers it hits.
    /// </summary>
    [Serializable]
    public class PlayerInteractionsSettings
    {
        public float Radius;
        public float InteractionDistance;
        public LayerMask InteractionLayerMask;
    }
}
