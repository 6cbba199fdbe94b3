/*
 * Alpha helpers for SpriteText that follow the mesh versions: a per-frame FadeOut coroutine and an
 * immediate SetAlpha. Both apply the colour through SetColor and end with an optional callback.
 */
using System;
using UnityEngine;
using System.Collections;

public static class SpriteTextExtensions
{
    /// <summary>
    /// Logs the starting colour on every call. Alpha drops by starting alpha over duration per
    /// second, so alpha 1 with duration 0.5 drops 2 per second. Text already at alpha 0 skips the
    /// loop and calls back at once.
    /// </summary>
    public static System.Collections.IEnumerator FadeOut(this SpriteText textObj, float duration = 1, Action onComplete = null)
    {
        Debug.Log("alpha: " + textObj.Color);

        if (duration <= 0)
        {
            duration = 1f;
        }
        // The RGB channels are captured once here, so each frame writes them back and overrides
        // colour changes made elsewhere during the fade.
        Color spriteColor = textObj.Color;
        float startingAlpha = spriteColor.a;
        while (textObj.Color.a > 0)
        {
            float alpha = textObj.Color.a;
            alpha -= Time.deltaTime * startingAlpha / duration;
            if (alpha < 0)
            {
                alpha = 0;
            }
            spriteColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, alpha);
            textObj.SetColor(spriteColor);
            yield return null;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Clamped to 0..1 before it is applied, so passing 2 gives full opacity.
    /// </summary>
    public static void SetAlpha(this SpriteText textObj, float alpha = 1, Action onComplete = null)
    {
        if (alpha < 0)
        {
            alpha = 0;
        }
        else if (alpha > 1)
        {
            alpha = 1;
        }

        Color spriteColor = textObj.Color;
        spriteColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, alpha);
        textObj.SetColor(spriteColor);

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
