/*
 * Coroutines that change the alpha of a GameObject's MeshRenderer material colour and then call an
 * optional callback. The fades step once per frame until the material is fully transparent or
 * opaque, while SetAlpha applies the change at once. They do nothing unless driven as coroutines,
 * for example by StartCoroutine. Objects without a renderer or material go straight to the
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Durations of zero or less become 1 second. Each frame subtracts deltaTime times starting
    /// alpha over duration, so a fade from 0.5 over 2 seconds drops 0.25 per second and reaches 0
    /// after 2 seconds. Clamping at 0 is what ends the loop.
    /// </summary>
    public static System.Collections.IEnumerator FadeOut (this GameObject gameObj, float duration = 1, Action onComplete = null)
    {
        if (duration <= 0)
        {
            duration = 1f;
        }
    
        MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();        
        if ( null != renderer && null != renderer.material )
        {   
            Color alphaColor = renderer.material.color;
            float startingAlpha = renderer.material.color.a;
            float alpha = 1f;
            while( renderer.material.color.a > 0 )
            {
                alpha = alphaColor.a;
                alpha-= Time.deltaTime * startingAlpha/duration;
                if(alpha<0)
                {
                    alpha = 0;
                }
                alphaColor = new Color(alphaColor.r,alphaColor.g,alphaColor.b,alpha);
                renderer.material.color = alphaColor;
                yield return null;
            }
        }
    
        if (onComplete != null)
        {
            onComplete ();
        }
    }
    /// <summary>
    /// The rate is always 1/duration per second whatever the starting alpha, so a fade from 0.5
    /// with duration 1 reaches 1 after half a second. Clamping at 1 ends the loop.
    /// </summary>
    public static System.Collections.IEnumerator FadeIn (this GameObject gameObj, float duration = 1, Action onComplete = null)
    {
        if (duration <= 0)
        {
            duration = 1f;
        }
        
        MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();        
        if ( null != renderer && null != renderer.material )
        {   
            Color alphaColor = renderer.material.color;
            float endAlpha = 1f;
            float alpha = 0;
            while( renderer.material.color.a < 1 )
            {
                alpha = alphaColor.a;
                alpha+= Time.deltaTime * endAlpha/duration;
                if(alpha>1)
                {
                    alpha = 1;
                }
                alphaColor = new Color(alphaColor.r,alphaColor.g,alphaColor.b,alpha);
                renderer.material.color = alphaColor;
                yield return null;
            }
        }
        
        if (onComplete != null)
        {
            onComplete ();
        }
    }
    
    /// <summary>
    /// Clamps alpha to 0..1 and applies it immediately. It yields a frame only when there is no
    /// callback, so with a callback the coroutine finishes on its first step.
    /// </summary>
    public static System.Collections.IEnumerator SetAlpha (this GameObject gameObj, float alpha = 1 , Action onComplete = null)
    {
        if(alpha<0)
        {
            alpha = 0;
        }
        else if(alpha>1)
        {
            alpha = 1;
        }
        
        MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();        
        if ( null != renderer && null != renderer.material )
        {   
            Color alphaColor = renderer.material.color;
            alphaColor.a = alpha;
            renderer.material.color = alphaColor;
        }
        
        if (onComplete != null)
        {
            onComplete ();
        }
        else
        {
            yield return null;
        }
    }
}
