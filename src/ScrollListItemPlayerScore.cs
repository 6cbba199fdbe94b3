using UnityEngine;

/// <summary>
/// One row of the game-over friends list, on the child "Manager" of the list item. The player's
/// own row is drawn in the highlight colour.
/// </summary>
public class ScrollListItemPlayerScore : MonoBehaviour
{
	public PackedSprite sprCharacter;
	public PackedSprite sprContinues;
	public SpriteText txtRank;
	public SpriteText txtName;
	public SpriteText txtStage;
	public SpriteText txtPoints;
	public Color playerColor = Color.yellow;

	public void Init(int character, int rank, string playerName, int stage, int points, bool isPlayer, int numContinues)
	{
		sprCharacter.PlayAnim(character);
		sprContinues.PlayAnim(numContinues);
		txtRank.Text = "" + rank;
		txtName.Text = playerName;
		txtStage.Text = "" + stage;
		txtPoints.Text = "" + points;

		Color color = isPlayer ? playerColor : Color.white;
		txtRank.SetColor(color);
		txtName.SetColor(color);
		txtStage.SetColor(color);
		txtPoints.SetColor(color);
	}
}
