/*
 * On start, sets a random sprite from the array, which needs at least one entry, and mirrors the
 * object horizontally half the time by negating its local X scale.
 */
using UnityEngine;

public class PropRandomSprite : MonoBehaviour
{
    public Sprite[] sprites;

    private void Start()
    {
        GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
        // Int Range(0, 100) yields 0 to 99, and 50 of those 100 values flip the sprite.
        if (Random.Range(0, 100) >= 50)
        {
            Vector3 s = transform.localScale;
            s.x *= -1;
            transform.localScale = s;
        }        
    }
}
