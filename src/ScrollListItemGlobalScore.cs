using UnityEngine;

/// <summary>
/// One row of the game-over global list (one stage's scores), on the child "Manager" of the list
/// item. The player's own row is drawn in the highlight colour.
/// </summary>
public class ScrollListItemGlobalScore : MonoBehaviour
{
	public PackedSprite sprCharacter;
	public PackedSprite sprContinues;
	public SpriteText txtRank;
	public SpriteText txtName;
	public SpriteText txtPoints;
	public Color playerColor = Color.yellow;

	public void Init(int character, int rank, string playerName, int points, bool isPlayer, int numContinues)
	{
		sprCharacter.PlayAnim(character);
		sprContinues.PlayAnim(numContinues);
		txtRank.Text = "" + rank;
		txtName.Text = playerName;
		txtPoints.Text = "" + points;

		Color color = isPlayer ? playerColor : Color.white;
		txtRank.SetColor(color);
		txtName.SetColor(color);
		txtPoints.SetColor(color);
	}
}
