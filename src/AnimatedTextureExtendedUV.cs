using UnityEngine;

/// <summary>
/// Steps the main texture through cells of a sheet by changing UV offset and scale every frame.
/// </summary>
public class AnimatedTextureExtendedUV : MonoBehaviour
{
	public int rowNumber;

	public int colNumber;

	private Vector2 offset;

	public int colCount = 4;

	public int rowCount = 4;

	public int totalCells = 4;

	public int fps = 10;

	private void Update()
	{
		this.SetSpriteAnimation(this.colCount, this.rowCount, this.rowNumber, this.colNumber, this.totalCells, this.fps);
	}

	private void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps)
	{
		// With fps 10, totalCells 4 and colCount 4 at time 2.35: 23 % 4 = 3, which is column 3 of
		// row 0, offset (0.75, 0.75). Rows count down from the top. rowNumber and colNumber shift
		// the starting cell.
		int num = (int)(Time.time * (float)fps);
		num %= totalCells;
		float x = 1f / (float)colCount;
		float y = 1f / (float)rowCount;
		Vector2 vector = new Vector2(x, y);
		int num2 = num % colCount;
		int num3 = num / colCount;
		float x2 = ((float)num2 + colNumber) * vector.x;
		float y2 = 1f - vector.y - ((float)num3 + rowNumber) * vector.y;
		Vector2 value = new Vector2(x2, y2);
		base.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", value);
		base.GetComponent<Renderer>().material.SetTextureScale("_MainTex", vector);
	}
}
