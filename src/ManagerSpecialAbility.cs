/*
 * Shows the selected character's special-ability panel, sliding it in from 250 units right of its
 * scene position. The dog gets a bark button with a 5 s cooldown. A show request made during the
 * cooldown is queued, and Update replays it when the cooldown ends. The rocket and snowman show a
 * sprite for 5 s or 3 s, after which Update slides the panel away. OnEnable resets the bark state
 * and hides the panel.
 */
using UnityEngine;
using System.Collections;

public class ManagerSpecialAbility : MonoBehaviour
{
	public static ManagerSpecialAbility instance = null;
	/// <summary>
	/// Raised at once by OnContinue, and 0.4 s later by ScareCritter.
	/// </summary>
	public static event System.Action BarkEvent;

	private GameObject guiContainer = null;
	private Vector3 posGuiOnScreen = Vector3.zero;
	private Vector3 posGuiOffScreen = Vector3.zero;

	private GameObject btnDogBark = null;
	private GameObject sprRocketJump = null;
	private GameObject sprSnowmanReversed = null;

	private bool isBarkAvailable = false;
	private bool isBarkQueued = false;
	/// <summary>
	/// Holds the dog's cooldown or the rocket/snowman display time. It is counted down only for
	/// those three characters.
	/// </summary>
	private float timer = 0.0f;
	private eCharacter currentCharacter = eCharacter.NULL;

	private void Awake()
	{
		instance = this;

		guiContainer = gameObject;
		btnDogBark = guiContainer.transform.FindChild("btnBark").gameObject;
		sprRocketJump = guiContainer.transform.FindChild("sprDoubleJump").gameObject;
		sprSnowmanReversed = guiContainer.transform.FindChild("sprReversed").gameObject;

		posGuiOnScreen = guiContainer.transform.localPosition;
		posGuiOffScreen = new Vector3(posGuiOnScreen.x + 250.0f, posGuiOnScreen.y, posGuiOnScreen.z);
	}

	void OnEnable()
	{
		// Runs after Awake, so the off-screen position is already set.
		isBarkAvailable = false;
		isBarkQueued = false;
		guiContainer.transform.localPosition = posGuiOffScreen;

		if( CharacterManager.instance != null )
		{
			currentCharacter = CharacterManager.instance.GetCharacterSelectedID();
		}
	}

	void Update()
	{
		if( timer > 0.0f )
		{
			switch( currentCharacter )
			{
			case eCharacter.DOG:
				timer -= Time.deltaTime;
				if( timer < 0.0f )
				{
					timer = 0.0f;
					// A show request queued during the cooldown is replayed here once the cooldown
					// ends.
					if( isBarkQueued )
					{
						ShowAbility();
					}
				}
				break;
			case eCharacter.ROCKET:
			case eCharacter.SNOWMAN:
				timer -= Time.deltaTime;
				if( timer < 0.0f )
				{
					timer = 0.0f;
					LeanTween.moveLocal(guiContainer, posGuiOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Looks up the character lazily if none was found earlier, and returns without showing
	/// anything if there is still no CharacterManager. A dog with a ready bark just replays the
	/// slide-in, and a dog still in cooldown queues the request. Otherwise, including a dog whose
	/// cooldown has ended, only the matching indicator is enabled and the panel slides on.
	/// </summary>
	public void ShowAbility()
	{
		if( currentCharacter == eCharacter.NULL )
		{
			if( CharacterManager.instance != null )
			{
				currentCharacter = CharacterManager.instance.GetCharacterSelectedID();
			}
			else
			{
				return;
			}
		}

		if( currentCharacter == eCharacter.DOG )
		{
			if( isBarkAvailable )
			{
				isBarkQueued = false;
				guiContainer.transform.localPosition = posGuiOffScreen;
				LeanTween.moveLocal(guiContainer, posGuiOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
				return;
			}
			else if( !isBarkAvailable && timer > 0.0f )
			{
				isBarkQueued = true;
				return;
			}
		}

		btnDogBark.SetActive(false);
		sprRocketJump.SetActive(false);
		sprSnowmanReversed.SetActive(false);
		switch( currentCharacter )
		{
		case eCharacter.DOG:
			btnDogBark.SetActive(true);
			isBarkAvailable = true;
			isBarkQueued = false;
			break;
		case eCharacter.ROCKET:
			sprRocketJump.SetActive(true);
			sprRocketJump.GetComponent<PackedSprite>().PlayAnim(0);
			timer = 5.0f;
			break;
		case eCharacter.SNOWMAN:
			sprSnowmanReversed.SetActive(true);
			sprSnowmanReversed.GetComponent<PackedSprite>().PlayAnim(0);
			timer = 3.0f;
			break;
		}

		LeanTween.moveLocal(guiContainer, posGuiOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
	}

	/// <summary>
	/// Spends the dog's bark: starts the 5 s cooldown, raises BarkEvent at once and slides the
	/// panel off. For any other character it does nothing.
	/// </summary>
	public void OnContinue()
	{
		if( currentCharacter == eCharacter.DOG )
		{
			timer = 5.0f;
			isBarkAvailable = false;
			if( BarkEvent != null )
			{
				BarkEvent();
			}
			LeanTween.moveLocal(guiContainer, posGuiOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
	}

	/// <summary>
	/// Snaps the panel off-screen without a tween and leaves the timer and flags as they are.
	/// </summary>
	public void OnGameOver()
	{
		guiContainer.transform.localPosition = posGuiOffScreen;
	}

	/// <summary>
	/// Requires GameManager.instance. The cooldown and slide-off match OnContinue, but here
	/// ScareCritter raises BarkEvent after 0.4 s.
	/// </summary>
	private void OnBarkEvent()
	{
		if( GameManager.instance.IsGameActive && currentCharacter == eCharacter.DOG )
		{
			timer = 5.0f;
			isBarkAvailable = false;
			StartCoroutine("ScareCritter");
			PlayerController_EMS.instance.OnSpecialAbilityEvent();

			LeanTween.moveLocal(guiContainer, posGuiOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
	}

	private IEnumerator ScareCritter()
	{
		yield return new WaitForSeconds(0.4f);
		if( BarkEvent != null )
		{
			BarkEvent();
		}
	}
}
