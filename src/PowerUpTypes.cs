/// <summary>
/// Power-up kinds numbered explicitly from 0, with None last at 3.
/// </summary>
public enum PowerUpTypes
{
	CoinMagnet = 0,
	Invincibility = 1,
	SpeedIncrease = 2,
	None = 3
}
