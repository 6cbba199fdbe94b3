/*
 * Fills one stat row: it sets the name and value labels and plays sprite animation SprIndex on the
 * character sprite.
 */
using UnityEngine;

public class StatListItem : MonoBehaviour
{
	public PackedSprite m_sprChar;

	public SpriteText m_txtName;

	public SpriteText m_txtValue;

	private void Start()
	{
	}

	public void Setup(int Char, string Name, string Value, int SprIndex)
	{
		this.m_txtName.Text = Name;
		this.m_txtValue.Text = Value;
		this.m_sprChar.PlayAnim(SprIndex);
	}
}
