/*
 * Runs two stacked sky layers plus cloud and mountain layers. Outside a transition, each layer
 * shifts sideways by the curve shader's TargetCurveX times its own offset, so the layers move at
 * different rates. StartStageTransition loads the next stage's sky texture and starts a stepped
 * fade of the current sky's material. Update lowers its alpha one step at a time and, once
 * finished, swaps which sky is current and returns to the sideways tracking. Start must run before
 * StartStageTransition because the transition reads the curve shader reference that Start fetches.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	public Transform sky01;

	public Transform sky02;

	public Transform flare;

	public Transform clouds;

	public Transform mountains;

	public Material matSky01;

	public Material matSky02;

	public Texture2D[] texSkys;

	private TweakCurveShader curveShader;

	private Transform currentSky;

	private Material currentMaterial;

	private float duration;

	private int numSteps;

	private float timer;

	private int currentStep;

	private float stepDuration;

	private float stepAlpha;

	public float offsetSky = 1f;

	public float offsetFlare = 1f;

	public float offsetClouds = 1f;

	public float offsetMountains = 1f;

	private Vector3 startPosSky01 = Vector3.zero;

	private Vector3 startPosSky02 = Vector3.zero;

	private Vector3 startPosClouds = Vector3.zero;

	private Vector3 startPosMountains = Vector3.zero;

	private eGameStage currentStage = eGameStage.NULL;

	private float currentAlpha = 1f;

	public static BackgroundManager instance = null;

	public void StartStageTransition(eGameStage transStage, float transDuration, int transSteps)
	{
		this.currentStage = transStage;
		this.duration = transDuration;
		this.numSteps = transSteps;
		this.currentStep = this.numSteps;
		// Example: a 2-second transition in 4 steps gives steps of 0.5 seconds, each lowering
		// alpha by 0.25. With the 0 duration and 0 steps that Reset passes, these divisions give
		// non-finite values, but START never reaches the stepping code that reads them.
		this.stepDuration = this.duration / this.numSteps;
		this.stepAlpha = 1f / this.numSteps;
		// Both skies start the transition aligned to the current curve position, because the
		// stepping branch of Update stops moving them.
		this.sky01.localPosition = new Vector3(this.curveShader.TargetCurveX * -this.offsetSky, this.sky01.localPosition.y, this.sky01.localPosition.z);
		this.sky02.localPosition = new Vector3(this.curveShader.TargetCurveX * -this.offsetSky, this.sky02.localPosition.y, this.sky02.localPosition.z);
		// Stages take turns writing into matSky01 and matSky02. When stages arrive in order, the
		// new texture lands in the sky that is not current, so fading the current sky reveals it.
		switch (transStage)
		{
		case eGameStage.START:
		case eGameStage.NULL:
			this.matSky01.SetTexture("_MainTex", this.texSkys[0]);
			this.matSky02.SetTexture("_MainTex", this.texSkys[1]);
			break;
		case eGameStage.STAGE_01:
			this.matSky01.SetTexture("_MainTex", this.texSkys[0]);
			this.matSky02.SetTexture("_MainTex", this.texSkys[1]);
			break;
		case eGameStage.STAGE_02:
			this.matSky01.SetTexture("_MainTex", this.texSkys[2]);
			break;
		case eGameStage.STAGE_03:
			this.matSky02.SetTexture("_MainTex", this.texSkys[3]);
			break;
		case eGameStage.STAGE_04:
			this.matSky01.SetTexture("_MainTex", this.texSkys[4]);
			break;
		case eGameStage.STAGE_05:
			this.matSky02.SetTexture("_MainTex", this.texSkys[5]);
			break;
		case eGameStage.STAGE_06:
			this.matSky01.SetTexture("_MainTex", this.texSkys[6]);
			break;
		}
		if (this.currentSky == this.sky01)
		{
			this.currentMaterial = this.matSky01;
		}
		else
		{
			this.currentMaterial = this.matSky02;
		}
		// Both materials go back to fully opaque; the one faded out last time would otherwise stay
		// invisible.
		this.currentAlpha = 1f;
		Color color = this.matSky01.GetColor("_Color");
		color = new Color(color.r, color.g, color.b, this.currentAlpha);
		this.matSky01.SetColor("_Color", color);
		color = this.matSky02.GetColor("_Color");
		color = new Color(color.r, color.g, color.b, this.currentAlpha);
		this.matSky02.SetColor("_Color", color);
		if (this.currentStage == eGameStage.NULL || this.currentStage == eGameStage.START)
		{
			this.sky01.gameObject.SetActive(true);
			this.sky02.gameObject.SetActive(false);
		}
		else
		{
			// The first fade step waits one full step duration.
			this.timer = this.stepDuration;
			this.sky01.gameObject.SetActive(true);
			this.sky02.gameObject.SetActive(true);
		}
	}

	public void Reset()
	{
		this.sky01.localPosition = this.startPosSky01;
		this.sky02.localPosition = this.startPosSky02;
		this.clouds.localPosition = this.startPosClouds;
		this.mountains.localPosition = this.startPosMountains;
		this.currentSky = this.sky01;
		this.currentMaterial = this.matSky01;
		this.StartStageTransition(eGameStage.START, 0f, 0);
	}

	private void Awake()
	{
		BackgroundManager.instance = this;
		this.startPosSky01 = this.sky01.localPosition;
		this.startPosSky02 = this.sky02.localPosition;
		this.startPosClouds = this.clouds.localPosition;
		this.startPosMountains = this.mountains.localPosition;
	}

	private void Start()
	{
		this.curveShader = TweakCurveShader.instance;
		this.currentSky = this.sky01;
		this.currentMaterial = this.matSky01;
		this.sky01.gameObject.SetActive(true);
		this.sky02.gameObject.SetActive(false);
	}

	/// <summary>
	/// START and NULL track the curve; any other stage means a fade is running.
	/// </summary>
	private void Update()
	{
		switch (this.currentStage)
		{
		case eGameStage.START:
		case eGameStage.NULL:
			this.currentSky.localPosition = new Vector3(this.curveShader.TargetCurveX * -this.offsetSky, this.currentSky.localPosition.y, this.currentSky.localPosition.z);
			this.clouds.localPosition = new Vector3(this.curveShader.TargetCurveX * -this.offsetClouds, this.clouds.localPosition.y, this.clouds.localPosition.z);
			this.mountains.localPosition = new Vector3(this.curveShader.TargetCurveX * -this.offsetMountains, this.mountains.localPosition.y, this.mountains.localPosition.z);
			break;
		default:
			this.timer -= Time.deltaTime;
			if (this.timer <= 0f)
			{
				this.currentStep--;
				// Steps run from numSteps down to 0, so alpha reaches 0 on the last one. One more
				// tick, numSteps + 1 in all, then finishes. With 4 steps of 0.5 seconds, the swap
				// happens 2.5 seconds after the transition starts.
				if (this.currentStep >= 0)
				{
					this.timer = this.stepDuration;
					this.currentAlpha -= this.stepAlpha;
					this.currentAlpha = Mathf.Clamp(this.currentAlpha, 0f, 1f);
					Color color = this.currentMaterial.GetColor("_Color");
					color = new Color(color.r, color.g, color.b, this.currentAlpha);
					this.currentMaterial.SetColor("_Color", color);
				}
				else
				{
					// Going back to NULL resumes the sideways tracking in the next frame.
					this.currentStage = eGameStage.NULL;
					this.currentStep = 0;
					this.currentAlpha = 0f;
					this.timer = 0f;
					Color color = this.currentMaterial.GetColor("_Color");
					color = new Color(color.r, color.g, color.b, this.currentAlpha);
					this.currentMaterial.SetColor("_Color", color);
					// The revealed sky becomes current and takes the other sky's start position.
					// The faded-out sky is hidden, and its material keeps alpha 0 until the next
					// transition resets it.
					if (this.currentSky == this.sky01)
					{
						this.sky01.localPosition = this.startPosSky02;
						this.sky02.localPosition = this.startPosSky01;
						this.currentSky = this.sky02;
						this.currentMaterial = this.matSky02;
						this.sky01.gameObject.SetActive(false);
					}
					else
					{
						this.sky01.localPosition = this.startPosSky01;
						this.sky02.localPosition = this.startPosSky02;
						this.currentSky = this.sky01;
						this.currentMaterial = this.matSky01;
						this.sky02.gameObject.SetActive(false);
					}
				}
			}
			break;
		}
	}
}
