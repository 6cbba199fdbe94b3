/*
 * Sets a PackedSprite's alpha immediately, clamped to 0..1, keeping its colour channels, then runs
 * the optional callback synchronously.
 */
using System;
using UnityEngine;

public static class PackedSpriteExtensions
{
	public static void SetAlpha(this PackedSprite sprite, float alpha = 1, Action onComplete = null)
	{
		if(alpha<0)
		{
			alpha = 0;
		}
		else if(alpha>1)
		{
			alpha = 1;
		}
		
		Color spriteColor = sprite.Color;
		spriteColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, alpha);
		sprite.SetColor(spriteColor);

		if (onComplete != null)
		{
			onComplete ();
		}
	}
}
