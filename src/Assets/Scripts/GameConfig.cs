/// <summary>
/// Static price and timing constants: upgrade price tables per tier, a rising list of continue
/// prices, and the power-up duration and its per-upgrade increase in seconds.
/// </summary>
public static class GameConfig {
	public const int armorUpgradePrice = 100;
	
	public const int livesUpgradePrice = 100;
	public static int[] livesUpgradePrices = {500,3000,5000};
	
	public const int doubleCoinsUpgradePrice = 100;
	public static int[] doubleCoinsUpgradePrices = {1000,2000,3000,4000,5000};
	
	public static int[] immortalityUpgradePrices = {1000,2000,3000,4000,5000};
	
	public static int[] continuePrices = {50,100,200,400,800,1600,3200,7400,14800};
	
	public const int powerUpDurationSec = 4;
	public const int powerUpUpgradeIncSec = 2;
}
