using UnityEngine;

/// <summary>
/// Scalar spring that pulls m_Current toward m_Target.
/// </summary>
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
			// Setting both targets clears the damping term, so the next Update feels no earlier
			// target move.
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
		float num = 0f;
		float num2;
		float num3 = Time.deltaTime;
		// Fixed 1/60 s substeps, with the last one taking the remainder. For deltaTime 0.04 this
		// gives 0.0167, 0.0167 and 0.0067.
		float num4 = 0.016666668f;
		do
		{
			num += num4;
			float num5 = (num <= num3) ? num4 : (num3 - (num - num4));
			float num6 = this.m_Current - this.m_Target;
			// Damping is driven by how far the target moved at the last SetTarget, scaled by the
			// substep.
			float num7 = (this.m_OldTarget - this.m_Target) * num5;
			float num8 = Mathf.Abs(num6);
			// Within 0.0001 of the target nothing moves.
			if (num8 > 0.0001f)
			{
				float num9 = this.m_SpringKs * (this.m_SpringL - num8);
				float num10 = this.m_SpringKd * num7;
				float num11 = num9 + num10;
				float num12 = num6 * (num11 * num5);
				this.m_Current += num12;
			}
			num2 = ((num5 < num4) ? 0f : Mathf.Abs(num - num3));
		}
		while (num2 > 0.0001f);
	}

	public void Clear()
	{
		this.m_Current = (this.m_Target = (this.m_OldTarget = 0f));
	}
}
