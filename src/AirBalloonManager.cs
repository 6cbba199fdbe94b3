/*
 * Flies the balloon transform along one of two start-to-end paths during the first stage, and
 * keeps this manager's own height a fixed distance above the ground below it. StartStageTransition
 * chooses the path and a per-second velocity. Update then spins and moves the balloon until
 * animDuration has passed, and hides it. Any other stage calls Reset instead.
 */
using System;
using UnityEngine;

public class AirBalloonManager : MonoBehaviour
{
	[Serializable]
	public sealed class BalloonPath
	{
		public Transform start;

		public Transform end;
	}

	public Transform balloon;

	public AirBalloonManager.BalloonPath[] paths;

	public float defaultBalloonHeight = 5f;

	public float animDuration = 30f;

	public float animRotSpeed = 15f;

	private float ySmoothStep = 0.1f;

	private GameManager gameManager;

	private Transform thisTransform;

	private int platformLayer;

	private float currentTargetY;

	private AirBalloonManager.BalloonPath currentTargets;

	private float moveStartedAt;

	private Vector3 moveBy = Vector3.zero;

	private bool isBalloonActive;

	private int lastBalloonPath = -1;

	public static AirBalloonManager instance = null;

	public void StartStageTransition(eGameStage stage)
	{
		if (stage == eGameStage.STAGE_01)
		{
			if (this.lastBalloonPath == -1)
			{
				// The first flight picks path 0 or 1 with even odds. Later flights alternate
				// between them, so only the first two entries of paths are ever flown.
				this.lastBalloonPath = ((UnityEngine.Random.Range(0, 100) < 50) ? 0 : 1);
			}
			else
			{
				this.lastBalloonPath = ((this.lastBalloonPath != 0) ? 0 : 1);
			}
			this.currentTargets = this.paths[this.lastBalloonPath];
			this.balloon.localPosition = this.currentTargets.start.position;
			this.moveStartedAt = Time.time;
			this.moveBy = this.currentTargets.end.position - this.currentTargets.start.position;
			// Scaling the direction to this speed makes the trip last exactly animDuration: a
			// 60-unit path over 30 seconds moves 2 units per second.
			float speed = this.moveBy.magnitude / this.animDuration;
			this.moveBy = this.moveBy.normalized * speed;
			this.balloon.gameObject.SetActive(true);
			this.isBalloonActive = true;
		}
		else
		{
			this.Reset();
		}
	}

	public void Reset()
	{
		this.balloon.localPosition = this.paths[0].start.position;
		this.balloon.gameObject.SetActive(false);
		this.isBalloonActive = false;
	}

	private void Awake()
	{
		AirBalloonManager.instance = this;
		this.thisTransform = base.transform;
	}

	private void OnEnable()
	{
		this.gameManager = GameManager.instance;
	}

	private void OnDisable()
	{
		this.gameManager = null;
	}

	private void Start()
	{
		this.gameManager = GameManager.instance;
		// Bitmask of the three ground layers that the height raycast is allowed to hit.
		this.platformLayer = (1 << LayerMask.NameToLayer("Platform") | 1 << LayerMask.NameToLayer("PlatformJump") | 1 << LayerMask.NameToLayer("Floor"));
		this.balloon.gameObject.SetActive(false);
		this.isBalloonActive = false;
		this.lastBalloonPath = -1;
		this.thisTransform.position = new Vector3(0f, 2f, 0f);
	}

	private void Update()
	{
		// Movement and height tracking both stop while the game is inactive or no flight is under
		// way.
		if (this.gameManager.IsGameActive && this.isBalloonActive)
		{
			if (this.moveStartedAt != 0f)
			{
				Vector3 eulerAngles = this.balloon.rotation.eulerAngles;
				this.balloon.rotation = Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y + this.animRotSpeed * Time.deltaTime, eulerAngles.z));
				if (Time.time < this.moveStartedAt + this.animDuration)
				{
					this.balloon.localPosition += this.moveBy * Time.deltaTime;
				}
				else
				{
					// Clearing the start time and the active flag ends the flight. The height
					// block below still runs once more in this frame.
					this.moveStartedAt = 0f;
					this.balloon.gameObject.SetActive(false);
					this.isBalloonActive = false;
				}
			}
			bool validHeight = false;
			float newHeight = 0f;
			RaycastHit raycastHit = default(RaycastHit);
			// Height is only retargeted when something on a ground layer lies below and the gap
			// isn't already exactly the hover height.
			if (Physics.Raycast(this.thisTransform.position, -Vector3.up, out raycastHit, float.PositiveInfinity, this.platformLayer) && raycastHit.distance != this.defaultBalloonHeight)
			{
				validHeight = true;
				this.currentTargetY = raycastHit.point.y + this.defaultBalloonHeight;
				// A t of 0.1 eases by about 2.8% of the remaining gap each frame, so the height
				// settles gradually instead of snapping.
				newHeight = Mathf.SmoothStep(this.thisTransform.position.y, this.currentTargetY, this.ySmoothStep);
			}
			if (validHeight)
			{
				// Only the height changes here; x and z are pinned to zero.
				this.thisTransform.position = new Vector3(0f, newHeight, 0f);
			}
		}
	}

	public void transitionHeight(float amount)
	{
		Vector3 position = this.thisTransform.position;
		position.y -= amount;
		this.thisTransform.position = position;
		// Moving the target by the same amount keeps Update's easing from pulling the height back
		// to where it was.
		this.currentTargetY -= amount;
	}
}
