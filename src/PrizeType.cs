/// <summary>
/// Prizes of the daily reward and of the investment game.
/// </summary>
public enum PrizeType {
	DIAMOND,
	GOLD_CARD,
	NORMAL_CARD,
	MONEY,
	DOUBLE_PROFIT,
}
