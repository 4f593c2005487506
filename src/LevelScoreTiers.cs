/// <summary>
/// Holds three score thresholds in an array, in constructor order.
/// </summary>
public struct LevelScoreTiers
{
	public int[] tiers;

	public LevelScoreTiers(int first, int second, int third) {
		tiers = new int[3]{first, second, third};
	}
}
