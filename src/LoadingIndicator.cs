/*
 * Animates a ring of twelve sprites by rotating a fixed opacity pattern around them at twelve
 * steps per second, blending each sprite smoothly between steps.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour 
{
	public PackedSprite[] LoadingIndicatorSprites;
	private float CurrentLoadingTime;
	private float[] opacities = new float[]{0.4f, 0.4f, 0.4f, 0.4f, 0.4f, 0.4f, 0.475f, 0.55f, 0.625f, 0.7f, 0.775f, 0.85f};

	// Use this for initialization
	void Start () 
	{
		CurrentLoadingTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		CurrentLoadingTime += Time.deltaTime;

		// At 1.25 s, current is 3 and t is 0. Each sprite blends from the previous slot's opacity
		// to the current one.
		int current = (int)(CurrentLoadingTime * 12)%12;
		float t = (CurrentLoadingTime*12)%1.0f;
		for (int i = 0; i < 12; i++)
		{
			int curIndex = (i + current)%12;
			int prevIndex = (i + current)%12;
			prevIndex--;
			if (prevIndex < 0)
				prevIndex = 11; 
			float curOpacity = opacities[11 - curIndex];
			float prevOpacity = opacities[11 - prevIndex];
			float newOpacity = prevOpacity * (1.0f - t) + curOpacity * t;
			LoadingIndicatorSprites[11-i].SetColor(new Color(1.0f, 1.0f, 1.0f, newOpacity));
		}
	}
}
