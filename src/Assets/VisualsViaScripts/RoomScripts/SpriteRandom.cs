/*
 * Gives the SpriteRenderer a random sprite at Start. InitRandom must run before Start, because
 * Start uses the generator directly.
 */
using System;
using UnityEngine;

public class SpriteRandom : MonoBehaviour, IUsePredictableRandom
{
    public Sprite[] sprites;
    private ThreadRandom random;

    private void Start()
    {
        var sr = GetComponent<SpriteRenderer>();
        sr.sprite = sprites[random.Range(0, sprites.Length)];
    }

    public void InitRandom()
    {
        random = new ThreadRandom();
    }
}
