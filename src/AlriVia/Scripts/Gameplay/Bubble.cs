using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlriVia.Scripts.Gameplay
{
    /// <summary>
    /// Special attack projectile, the twin of Onomatopoeia: it flies from its origin to the end of
    /// its path along a curve, then goes back to BubblePower's pool.
    /// </summary>
    public class Bubble : MonoBehaviour
    {
        [SerializeField] private float lifeTime;

        public bool mirrorBubble;

        [Header("Path")]
        public GameObject path;
        [SerializeField] private List<GameObject> pathPoints;

        [SerializeField] private AnimationCurve animationCurve;

        private Vector3 _originPosition;

        public void SetOriginPosition(Vector3 origin)
        {
            _originPosition = origin;
        }

        /// <summary>
        /// Must come after SetOriginPosition and the mirroring, because the flight reads both when
        /// it starts.
        /// </summary>
        public void StartBubbleMovement()
        {
            StartCoroutine(BubbleMove());
        }

        private IEnumerator BubbleMove()
        {
            // The end point is read once: the path moves with the bubble, so reading it again
            // would push the target ahead of it.
            Vector3 finish = pathPoints[pathPoints.Count - 1].transform.position;
            float timer = 0;

            while (timer <= lifeTime)
            {
                transform.position = Vector3.Lerp(_originPosition, finish, animationCurve.Evaluate(timer / lifeTime));
                timer += Time.deltaTime;

                yield return new WaitForFixedUpdate();
            }

            ReturnBubble();
        }

        /// <summary>
        /// Undoes the mirroring BubblePower applied, since it never resets the path scale itself.
        /// </summary>
        private void ReturnBubble()
        {
            if (mirrorBubble)
            {
                path.transform.localScale = Vector3.one;
                mirrorBubble = false;
            }

            BubblePower.Instance.ReleaseBubble(this);
        }
    }
}
