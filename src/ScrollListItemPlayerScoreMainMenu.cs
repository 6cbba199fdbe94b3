using UnityEngine;

/// <summary>
/// One row of the main-menu leaderboard, on the child "Manager" of the list item. Time-trial and
/// free-mode scores are distances, so their metres label is shown. The current player's row is
/// drawn in the highlight colour.
/// </summary>
public class ScrollListItemPlayerScoreMainMenu : MonoBehaviour
{
	public PackedSprite sprCharacter;
	public PackedSprite sprContinues;
	public SpriteText txtRank;
	public SpriteText txtName;
	public SpriteText txtStage;
	public SpriteText txtPoints;
	public SpriteText txtMetres;
	public Color playerColor = Color.yellow;

	public void Init(eGameMode mode, int character, int rank, string playerName, int stage, int points, bool isCurrentPlayer, int numContinues)
	{
		sprCharacter.PlayAnim(character);
		sprContinues.PlayAnim(numContinues);
		txtRank.Text = "" + rank;
		txtName.Text = playerName;
		txtPoints.Text = "" + points;
		// The row prefab without a stage column has no stage text.
		if (txtStage != null)
		{
			txtStage.Text = "" + stage;
		}
		txtMetres.gameObject.SetActive(mode == eGameMode.TIME_TRIAL || mode == eGameMode.FREE_MODE);

		Color color = isCurrentPlayer ? playerColor : Color.white;
		txtRank.SetColor(color);
		txtName.SetColor(color);
		txtPoints.SetColor(color);
		txtMetres.SetColor(color);
		if (txtStage != null)
		{
			txtStage.SetColor(color);
		}
	}
}
