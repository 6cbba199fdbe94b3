/*
 * Moves one float value toward a target using a spring force plus a term driven by how far the
 * target last jumped. Callers set the constants, set the current value and target, and call Update
 * once per frame, then read GetCurrent.
 */
using UnityEngine;

public class Spring
{
	private float m_SpringKs;

	private float m_SpringKd;

	private float m_SpringL;

	private float m_Current;

	private float m_Target;

	private float m_OldTarget;

	public Spring()
	{
	}

	public void SetConstants(float SpringKs, float SpringKd, float SpringRestLength)
	{
		this.m_SpringKs = SpringKs;
		this.m_SpringKd = SpringKd;
		this.m_SpringL = SpringRestLength;
	}

	public void SetCurrent(float Current, bool SetTarget)
	{
		this.m_Current = Current;
		if (SetTarget)
		{
			// Setting the old target equal to the new one clears the jump-driven term until the
			// next SetTarget.
			this.m_OldTarget = (this.m_Target = Current);
		}
	}

	public void SetTarget(float Target)
	{
		this.m_OldTarget = this.m_Target;
		this.m_Target = Target;
	}

	public float GetCurrent()
	{
		return this.m_Current;
	}

	public void Update()
	{
		float elapsed = 0f;
		float remaining;
		float deltaTime = Time.deltaTime;
		float maxStep = 0.016666668f;
		// Consumes Time.deltaTime in 1/60-second substeps with a shorter final one. For example,
		// 0.04 seconds runs steps of 0.0167, 0.0167 and 0.0067.
		do
		{
			elapsed += maxStep;
			float step = (elapsed <= deltaTime) ? maxStep : (deltaTime - (elapsed - maxStep));
			float offset = this.m_Current - this.m_Target;
			float targetMove = (this.m_OldTarget - this.m_Target) * step;
			float distance = Mathf.Abs(offset);
			// Values within 0.0001 of the target stop moving.
			if (distance > 0.0001f)
			{
				float springForce = this.m_SpringKs * (this.m_SpringL - distance);
				float dampingForce = this.m_SpringKd * targetMove;
				float force = springForce + dampingForce;
				this.m_Current += offset * (force * step);
			}
			remaining = ((step < maxStep) ? 0f : Mathf.Abs(elapsed - deltaTime));
		}
		while (remaining > 0.0001f);
	}

	public void Clear()
	{
		this.m_Current = (this.m_Target = (this.m_OldTarget = 0f));
	}
}
