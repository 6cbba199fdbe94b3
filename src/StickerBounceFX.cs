/*
 * Plain data holder for a sticker bounce effect, with bounceVel starting at 2.
 */
using UnityEngine;

public class StickerBounceFX
{
    public bool bounceActive;
    public float bounceCountdown;
    public float bounceHeight;
    public float bounceVel = 2.0f;
};
