// Randomly flip a SpriteRenderer on x and y axis

using UnityEngine;

public class CRandomlyFlipSpriteComponenetOnAwake : MonoBehaviour
{
    public bool _FlipX = true;
    public bool _FlipY = false;

    void Awake()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        // Random.Range with ints excludes the max, so 0 or 1 gives a 50/50 flip.
        if (_FlipX)
            spriteRenderer.flipX = Random.Range(0, 2) == 0;

        if (_FlipY)
            spriteRenderer.flipY = Random.Range(0, 2) == 0;
    }
}
