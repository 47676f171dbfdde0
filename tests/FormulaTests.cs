/*
 * Checks ProgressionHelper's growth formulas and the GetText extension on BigInteger against fixed
 * expected values, with xUnit facts for the formulas and one inline-data theory for number
 * shortening.
 */
using System.Numerics;
using Xunit;

public class FormulaTests
{
    [Fact]
    public void UpgradeCostForOneAndManyLevels()
    {
        Assert.Equal(new BigInteger(200), ProgressionHelper.GetUpgradeCost(100, 2f));
        // The expected values fit a cost that doubles per level: 200, 400 and 800 add up to the
        // 1400 for three levels, and 800 is the third level's cost on its own.
        Assert.Equal(new BigInteger(1400), ProgressionHelper.GetUpgradeCost(100, 2f, 3));
        Assert.Equal(new BigInteger(800), ProgressionHelper.GetNextUpgradeCost(100, 2f, 3));
    }

    [Fact]
    public void NextDamageAddsBaseDamageEachLevel()
    {
        // 10 scaled by 1.1 gives 11, and adding the base damage of 10 gives 21.
        Assert.Equal(new BigInteger(21), ProgressionHelper.GetNextDamage(10, 1.1f, 10));
        // Two levels each scale by 2 and then add the base 5: 10 becomes 25, then 55.
        Assert.Equal(new BigInteger((10 * 2 + 5) * 2 + 5), ProgressionHelper.GetNextDamage(10, 2f, 5, 2));
    }

    [Fact]
    public void EnemyHitpointsRewardAndIdleIncomeGrow()
    {
        Assert.Equal(new BigInteger(140), ProgressionHelper.GetNextHitpoints(100, 1, 10, 1.5f, 4f));
        Assert.Equal(new BigInteger(10001), ProgressionHelper.GetNextEnemyReward(10000, 1.00005f));
        Assert.Equal(new BigInteger(11), ProgressionHelper.GetNextIdleIncome(10, 1));
        Assert.Equal(new BigInteger(1100), ProgressionHelper.GetNextIdleIncome(1000, 10));
    }

    [Theory]
    [InlineData("10000", "10000")]
    [InlineData("12345", "12.34K")]
    [InlineData("5000000", "5M")]
    [InlineData("5001000", "5M")]
    [InlineData("987654321", "987.65M")]
    [InlineData("1000000000000", "1T")]
    [InlineData("1500000000000000", "1.50aa")]
    public void GetTextShortensLargeNumbers(string value, string expected)
    {
        // The cases show that values up to 10000 stay in full, 12345 is cut to 12.34K rather than
        // rounded, and 5001000 drops its zero decimals to 5M, while 1500000000000000 keeps two
        // decimals as 1.50aa.
        Assert.Equal(expected, BigInteger.Parse(value).GetText());
    }
}
