using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FullscreenSprite : MonoBehaviour
{
    void Start()
    {
        ResizeSpriteToScreen();
    }

    void ResizeSpriteToScreen()
    {
        // Ottieni il SpriteRenderer del GameObject
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer == null)
        {
            return;
        }

        // Calcola le dimensioni dello schermo in unità di gioco
        transform.position = Vector3.zero; // Imposta la posizione a (0, 0)

        // Orthographic size is half the view height, so size 5 spans 10 units; at 1920x1080 the
        // width is about 17.78.
        float worldScreenHeight = Camera.main.orthographicSize * 2f;
        float worldScreenWidth = worldScreenHeight * Screen.width / Screen.height;

        // Ottieni la dimensione dello sprite (in unità di griglia)
        float spriteWidth = spriteRenderer.bounds.size.x;
        float spriteHeight = spriteRenderer.bounds.size.y;

        // Calcola il fattore di scala necessario per adattare lo sprite allo schermo
        float scaleFactorX = worldScreenWidth / spriteWidth;
        float scaleFactorY = worldScreenHeight / spriteHeight;

        // Applica la scala solo sugli assi X e Y
        transform.localScale = new Vector3(scaleFactorX, scaleFactorY, 1f);
    }
}
