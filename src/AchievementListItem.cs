using UnityEngine;

public class AchievementListItem : MonoBehaviour
{
	public PackedSprite m_sprAchievement;

	public SpriteText m_txtTitle;

	public SpriteText m_txtDescription;

	/// <summary>
	/// Fills one achievement row: its title, its description and the frame of its icon.
	/// </summary>
	public void Setup(string Title, string Description, int SprIndex)
	{
		this.m_txtTitle.Text = Title;
		this.m_txtDescription.Text = Description;
		this.m_sprAchievement.PlayAnim(SprIndex);
	}
}
