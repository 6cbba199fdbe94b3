using UnityEngine;

/// <summary>
/// The power-up running now, if any (None: no power-up).
/// </summary>
public class PowerUpManager : MonoBehaviour
{
	public static PowerUpManager instance = null;

	private PowerUpTypes activePowerUp = PowerUpTypes.None;

	private void Awake()
	{
		instance = this;
	}

	public bool isPowerUpActive(PowerUpTypes powerUpType)
	{
		return powerUpType != PowerUpTypes.None && activePowerUp == powerUpType;
	}

	public PowerUpTypes getActivePowerUp()
	{
		return activePowerUp;
	}
}
