/*
 * Drives an idle routine for a character on its legacy Animation component. When a timer based on
 * the current clip's length runs out, Update either advances the multi-stage snooze sequence or
 * picks one of eight clips at random. It crossfades to a new clip and rewinds and replays the clip
 * when the same one is picked again. Sounds go through SoundFXManager only when its instance
 * exists.
 */
using UnityEngine;
using System;

public class ShopKeeperCharacterAnimController : MonoBehaviour
{
	/// <summary>
	/// The eight modes match the eight random picks one to one; only Snoozing uses m_AnimStage for
	/// more than one step.
	/// </summary>
	private enum eAnimMode
	{
		Snoozing,
		Idling,
		Gesturing,
		Paperclip,
		Scratch,
		LookAbout,
		Hiding,
		Steps
	}

	private float m_AnimTimer;
	private ShopKeeperCharacterAnimController.eAnimMode m_AnimMode;
	private int m_AnimStage;
	/// <summary>
	/// Starts as a name no clip has, so the first random pick always crossfades.
	/// </summary>
	private string m_LastAnimName = "null";

	private void Start()
	{
		base.GetComponent<Animation>().Play("MenuSnooze");
		this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Snoozing;
		this.m_AnimStage = 1;
		// The opening snooze plays twice its clip length, then stage 1 wakes the character.
		this.m_AnimTimer = base.GetComponent<Animation>()["MenuSnooze"].length * 2f;
	}

	public void Update()
	{
		this.m_AnimTimer -= Time.deltaTime;
		if (this.m_AnimTimer < 0f)
		{
			string animName = string.Empty;
			bool pickNewAnim = false;
			switch (this.m_AnimMode)
			{
			case ShopKeeperCharacterAnimController.eAnimMode.Snoozing:
				// Snooze sequence: stage 0 loops MenuSnooze for three clip lengths with a sleep
				// sound, stage 1 plays MenuSnoozeEnd with an awake sound, and stage 2 picks a new
				// clip. These stages cut straight in with Play and never update m_LastAnimName.
				switch (this.m_AnimStage)
				{
				case 0:
					if (SoundFXManager.instance != null)
					{
						SoundFXManager.instance.PlaySound("ShopKeeperSleep");
					}
					base.GetComponent<Animation>().Play("MenuSnooze");
					this.m_AnimTimer = base.GetComponent<Animation>()["MenuSnooze"].length * 3f;
					this.m_AnimStage = 1;
					break;
				case 1:
					base.GetComponent<Animation>().Play("MenuSnoozeEnd");
					this.m_AnimTimer = base.GetComponent<Animation>()["MenuSnoozeEnd"].length;
					// Ending 0.2 seconds early lets the next pick's 0.2-second crossfade overlap
					// the end of the clip.
					this.m_AnimTimer -= 0.2f;
					this.m_AnimStage = 2;
					if (SoundFXManager.instance != null)
					{
						SoundFXManager.instance.PlaySound("ShopKeeperAwake");
					}
					break;
				case 2:
					pickNewAnim = true;
					break;
				}
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.Idling:
				pickNewAnim = true;
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.Gesturing:
				pickNewAnim = true;
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.Paperclip:
				pickNewAnim = true;
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.Scratch:
				pickNewAnim = true;
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.LookAbout:
				// The hmm sound plays when LookAbout ends, just before the next clip starts.
				if (SoundFXManager.instance != null)
				{
					SoundFXManager.instance.PlaySound("ShopKeeperHmm");
				}
				pickNewAnim = true;
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.Hiding:
				pickNewAnim = true;
				break;
			case ShopKeeperCharacterAnimController.eAnimMode.Steps:
				pickNewAnim = true;
				break;
			}
			if (pickNewAnim)
			{
				// The int overload excludes 8, so each of the eight clips has a one-in-eight
				// chance.
				switch (UnityEngine.Random.Range(0, 8))
				{
				case 0:
					animName = "MenuSnoozeStart";
					// MenuSnoozeStart enters Snoozing at stage 0, so when it ends the full snooze
					// sequence follows.
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Snoozing;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				case 1:
					animName = "MenuIdle";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Idling;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length * 3f;
					break;
				case 2:
					animName = "MenuGestures";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Gesturing;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				case 3:
					animName = "MenuPaperClip";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Paperclip;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				case 4:
					animName = "MenuScratch";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Scratch;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				case 5:
					animName = "MenuLookAbout";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.LookAbout;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				case 6:
					animName = "ShopHiding";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Hiding;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				case 7:
					animName = "MenuSteps";
					this.m_AnimMode = ShopKeeperCharacterAnimController.eAnimMode.Steps;
					this.m_AnimTimer = base.GetComponent<Animation>()[animName].length;
					break;
				}
				// A new clip blends in over 0.2 seconds, and its timer is shortened by the same
				// amount. A repeated clip restarts from its first frame without blending, so it
				// keeps its full length.
				if (this.m_LastAnimName != animName)
				{
					this.m_AnimTimer -= 0.2f;
					this.m_AnimStage = 0;
					base.GetComponent<Animation>().CrossFade(animName, 0.2f);
				}
				else
				{
					this.m_AnimStage = 0;
					base.GetComponent<Animation>().Rewind(animName);
					base.GetComponent<Animation>().Play(animName);
				}
				this.m_LastAnimName = animName;
			}
		}
	}
}
