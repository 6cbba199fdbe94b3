/*
 * Plays a sprite-sheet animation by shifting and scaling the material's main texture each frame.
 * The cell index comes from elapsed time, and colNumber and rowNumber offset where the sequence
 * starts.
 */
using UnityEngine;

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
		int cell = (int)(Time.time * fps);
		cell %= totalCells;
		Vector2 cellSize = new Vector2(1f / colCount, 1f / rowCount);
		int column = cell % colCount;
		int row = cell / colCount;
		// Rows count down from the top because UV origin is bottom-left. With a 4x4 grid, fps 10
		// and time 0.75: cell 7 wraps to 3, which gives column 3, row 0 and offset (0.75, 0.75).
		Vector2 cellOffset = new Vector2(((float)column + colNumber) * cellSize.x, 1f - cellSize.y - ((float)row + rowNumber) * cellSize.y);
		base.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", cellOffset);
		base.GetComponent<Renderer>().material.SetTextureScale("_MainTex", cellSize);
	}
}
