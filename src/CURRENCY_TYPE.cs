/// <summary>
/// Two currencies: the game's coins and real money in euros.
/// </summary>
public enum CURRENCY_TYPE {
	COINS,
	EURO
}
