using UnityEngine;
using Unity.Cinemachine;

/// <summary>
/// Shifts each layer against the camera's movement and wraps its sprites so the layer tiles
/// endlessly along x.
/// </summary>
public class ParallaxController : MonoBehaviour
{
    [System.Serializable]
    public class ParallaxLayer
    {
        public SpriteRenderer[] sprites;
        /// <summary>
        /// The fraction of camera movement applied in reverse. At 0.5, a camera move of 2 units
        /// right shifts the sprites 1 unit left; at 0 the layer stays put in the world.
        /// </summary>
        public float parallaxSpeed = 0.5f;
    }

    public ParallaxLayer[] layers;
    public CinemachineCamera virtualCamera;

    private Vector3 lastCameraPosition;
    private Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
        lastCameraPosition = mainCamera.transform.position;

        // Setup iniziale dei layer
        SetupLayers();
    }

    /// <summary>
    /// Any layer with fewer than three sprites is rebuilt as a trio: two clones of sprites[0]
    /// around the original. The width of sprites[0] is used for the whole layer, so tiles are
    /// expected to share one width.
    /// </summary>
    void SetupLayers()
    {
        foreach (var layer in layers)
        {
            // Calcola la larghezza dello sprite
            float spriteWidth = layer.sprites[0].bounds.size.x;

            // Assicurati che ci siano abbastanza sprite per il wrap
            if (layer.sprites.Length < 3)
            {
                // Duplica gli sprite necessari per un parallax seamless
                SpriteRenderer original = layer.sprites[0];
                GameObject left = Instantiate(original.gameObject, original.transform.parent);
                GameObject right = Instantiate(original.gameObject, original.transform.parent);

                // Clones sit one width to either side, making three contiguous tiles.
                left.transform.position = original.transform.position - new Vector3(spriteWidth, 0, 0);
                right.transform.position = original.transform.position + new Vector3(spriteWidth, 0, 0);

                layer.sprites = new SpriteRenderer[] {
                    left.GetComponent<SpriteRenderer>(),
                    original,
                    right.GetComponent<SpriteRenderer>()
                };
            }
        }
    }

    void LateUpdate()
    {
        // Camera movement since the previous LateUpdate.
        Vector3 cameraDelta = mainCamera.transform.position - lastCameraPosition;

        foreach (var layer in layers)
        {
            // Calcola il movimento basato sulla velocità parallax
            float spriteWidth = layer.sprites[0].bounds.size.x;

            // Muovi gli sprite in base al parallax
            Vector3 movement = cameraDelta * layer.parallaxSpeed;

            for (int i = 0; i < layer.sprites.Length; i++)
            {
                // Translate with no space argument moves in local space, so rotating a sprite
                // changes its direction of movement.
                layer.sprites[i].transform.Translate(-movement);
            }

            // Logica di ricentraggio degli sprite
            ResetLayerSprites(layer, spriteWidth);
        }

        lastCameraPosition = mainCamera.transform.position;
    }

    /// <summary>
    /// Only x is wrapped. A sprite more than one width beyond a screen edge jumps by width times
    /// tile count to the other side; for example, 3 tiles of width 10 jump 30 units.
    /// </summary>
    void ResetLayerSprites(ParallaxLayer layer, float spriteWidth)
    {
        // Calcola i bordi dello schermo considerando la posizione della telecamera
        Vector3 leftEdge = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, mainCamera.nearClipPlane));
        Vector3 rightEdge = mainCamera.ViewportToWorldPoint(new Vector3(1, 0, mainCamera.nearClipPlane));

        foreach (var sprite in layer.sprites)
        {
            Transform spriteTransform = sprite.transform;

            // Riposizionamento continuo per tutti i tipi di movimento della telecamera
            if (spriteTransform.position.x < leftEdge.x - spriteWidth)
            {
                // Se il bordo è lontano, riportalo sull'altro lato
                spriteTransform.position += new Vector3(spriteWidth * layer.sprites.Length, 0, 0);
            }
            else if (spriteTransform.position.x > rightEdge.x + spriteWidth)
            {
                // Se il bordo è lontano, riportalo sull'altro lato
                spriteTransform.position -= new Vector3(spriteWidth * layer.sprites.Length, 0, 0);
            }
        }
    }
}
