/*
 * Fills one daily challenge row in the UI: the title, the description joined with the rule text, a
 * counter or a tick, and an icon chosen from the challenge type. OnEnable blanks every text and
 * resets the background and tick each time the object is enabled, so values Init sets while the
 * object is disabled are cleared when it is enabled.
 */
using UnityEngine;

public class DailyChallengeItem : MonoBehaviour {
	
	public PackedSprite sprBg;
	public PackedSprite sprChallengeIcon;
	public PackedSprite sprTickIcon;
	
	public SpriteText txtTitle;
	public SpriteText txtDescription;
	public SpriteText txtRule;
	public SpriteText txtCurCount;

	public void Init(string title, string description, string rule, eDailyChallengeType challengeType, int curCount, bool isComplete)
	{
		txtTitle.Text = title;
		if (PreHelpers.GetLanguageCode() == "en")
		{
			// In English the rule goes on its own line inside txtDescription; txtRule itself is
			// given no text here.
			txtDescription.Text = description + "\n" + rule;
		}
		else
		{
			// if the text is too long and if line break, 
			// there should be a space between desctiption and condition
			txtDescription.Text = description + " " + rule;
		}

		// Completed challenges hide the count and show background frame 1 with the tick; open ones
		// show the current count on frame 0.
		if (isComplete)
		{
			txtCurCount.Text = string.Empty;
			sprBg.PlayAnim(1);
			sprTickIcon.gameObject.SetActive(true);
		}
		else
		{
			// curCount is shown as a bare number, with no reference to the target.
			txtCurCount.Text = curCount.ToString();
			sprBg.PlayAnim(0);
			sprTickIcon.gameObject.SetActive(false);
		}
		
		sprChallengeIcon.PlayAnim(GetChallengeIconIndex(challengeType));
	}
	
	void OnEnable()
	{
		sprBg.PlayAnim(0);
		sprTickIcon.gameObject.SetActive(false);
		txtTitle.Text = string.Empty;
		txtDescription.Text = string.Empty;
		txtRule.Text = string.Empty;
		txtCurCount.Text = string.Empty;
	}

	/// <summary>
	/// Maps each SINGLE and DAILY pair to the same frame index of the icon sprite. STAGE_SINGLE and
	/// the two HIGH_SCORE types have their own frames. Types not listed, NULL among them, get frame
	/// 0, the same frame as the LEAF types.
	/// </summary>
	int GetChallengeIconIndex(eDailyChallengeType challengeType)
	{
		switch (challengeType)
		{
		case eDailyChallengeType.LEAF_SINGLE:
		case eDailyChallengeType.LEAF_DAILY:
		{
			return 0;
		}
		case eDailyChallengeType.ACORN_SINGLE:
		case eDailyChallengeType.ACORN_DAILY:
		{
			return 1;
		}
		case eDailyChallengeType.OWL_SINGLE:
		case eDailyChallengeType.OWL_DAILY:
		{
			return 2;
		}
		case eDailyChallengeType.TRICK_JUMP_SINGLE:
		case eDailyChallengeType.TRICK_JUMP_DAILY:
		{
			return 3;
		}
		case eDailyChallengeType.FEATHERS_SINGLE:
		case eDailyChallengeType.FEATHERS_DAILY:
		{
			return 4;
		}
		case eDailyChallengeType.REVERSED_SINGLE:
		case eDailyChallengeType.REVERSED_DAILY:
		{
			return 5;
		}
		case eDailyChallengeType.STAGE_SINGLE:
		{
			return 6;
		}
		case eDailyChallengeType.HIGH_SCORE_DAILY:
		{
			return 7;
		}
		case eDailyChallengeType.BONUS_LEAVES_SINGLE:
		case eDailyChallengeType.BONUS_LEAVES_DAILY:
		{
			return 8;
		}
		case eDailyChallengeType.HIGH_SCORE_DAILY_TT:
		{
			return 9;
		}
		default:
		{
			return 0;
		}
		}
	}
}
