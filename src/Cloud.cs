/*
 * Drives one cloud through a cycle: Show arms a random countdown, Update plays "Fall" when it runs
 * out, Move pushes the cloud toward z 0, and Hide or Reset return it to the hidden state. Init
 * records the start position and calls Reset, which caches the Animation that Update uses without
 * a null check, so Init must run first.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class Cloud
{
	public Transform cloud;

	
	private Animation thisAnimation;
	private bool isHidden;
	private float timer;
	private Vector3 startPosLocal = Vector3.zero;

	public bool IsHidden{ get{return isHidden;} }

	
	public void Show(bool isStartOfGame = false)
	{
		if (isStartOfGame){
			// Random.Range with int arguments excludes its maximum, so this gives 1 or 2 seconds
			// and the later branch gives 1 to 5 whole seconds.
			timer = UnityEngine.Random.Range(1, 3);
		}
		else {
			// Only a hidden cloud with no countdown running is re-armed, so repeated calls do not
			// restart a wait in progress.
			if (isHidden && timer == 0){
				timer = UnityEngine.Random.Range(1, 6);
			}
		}
	}
	
	public void Hide()
	{
		if (!isHidden){
			if (null == thisAnimation){
				thisAnimation = cloud.GetComponent<Animation>();
			}

			isHidden = true;
			thisAnimation.Play("Remove");
			timer = 0;
		}
	}

	public void Reset()
	{
		if (null == thisAnimation){
			thisAnimation = cloud.GetComponent<Animation>();
		}

		isHidden = true;
		thisAnimation.Play("Hidden");
		timer = 0;
		
		// Each reset moves the cloud back to its recorded start with x shifted by up to 10 either
		// way, so clouds do not reappear in exactly the same place.
		Vector3 startPos = startPosLocal;
		startPos.x += UnityEngine.Random.Range(-10f, 10f);
		cloud.localPosition = startPos;
	}

	public void Init()
	{
		startPosLocal = cloud.localPosition;
		Reset();
	}
	
	
	public void Update()
	{
		if (timer > 0){
			timer -= Time.deltaTime;
			
			if (timer <= 0){
				isHidden = false;
				thisAnimation.Play("Fall");
				timer = 0;

				if (null != SoundFXManager.instance){
					if (UnityEngine.Random.Range(0, 100) < 50){
						SoundFXManager.instance.PlaySound("CloudFall01");
					}
					else {
						SoundFXManager.instance.PlaySound("CloudFall02");
					}
				}
			}
		}
		else {
			// After Hide the timer is 0 and the cloud is hidden; once the "Remove" animation
			// stops, Reset puts the cloud back at a shifted start position.
			if (isHidden){
				if (!thisAnimation.isPlaying){
					isHidden = false;
					Reset();
				}
			}
		}
	}
	
	public bool Move(float speed)
	{
		Vector3 newPos = cloud.localPosition;
		newPos.z -= speed;
		cloud.localPosition = newPos;
		
		if (cloud.localPosition.z < 0){
			return true;
		}
		
		return false;
	}
}
