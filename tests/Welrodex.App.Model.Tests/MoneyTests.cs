/*
 * Covers how MoneyProperty converts between integer strings in the smallest unit and decimal text,
 * how amounts from different feature sets are summed and rescaled, and how WorkflowFeatures switch
 * by deploy date and chain. The Features helper builds metadata with a midnight UTC deploy date
 * and a chain and returns its Features. This lets each flag be probed on both sides of its cutoff.
 */
using System.Numerics;
using Welrodex.App.Model;
using Welrodex.Model;
using Welrodex.Model.Services;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for money and chain features.
/// </summary>
public class MoneyTests
{
    private static WorkflowFeatures Features(int year, int month, int day, Blockchain chain = Blockchain.HardHatLocal) =>
        new WorkflowMetadata { DeployedAt = new DateTimeOffset(year, month, day, 0, 0, 0, TimeSpan.Zero), SelectedChain = chain }.Features;

    [Fact]
    public void MoneyProperty_ConvertsBetweenSmallestUnitsAndDecimals()
    {
        var workflow = Specs.Read("Shop : Order;\nCurrency: Tether,USDT,0xdac1,6;\nPrice : money(),\n;\n1:Open:;\n");
        var price = workflow.FindProperty<MoneyProperty>("Price")!;

        // With six currency decimals, "12.3456789" becomes 12345678 units. The seventh decimal is
        // dropped rather than rounded, so the value reads back as "12.345678".
        price.DecimalValue = "12.3456789";
        Assert.Equal("12345678", price.Value);
        Assert.Equal("12.345678", price.DecimalValue);
        // The same six decimals apply here: 1.5 becomes 1,500,000 units, and 2,500,000 units
        // become 2.5.
        Assert.Equal(new BigInteger(1_500_000), price.EtherToWei(1.5m));
        Assert.Equal(2.5m, price.WeiToEther(2_500_000));
        // Text that does not parse as a number sets Value to "0" instead of throwing.
        price.DecimalValue = "not a number";
        Assert.Equal("0", price.Value);
    }

    [Fact]
    public void SumAndUpdateCurrencyDecimals_RescaleLegacyAndCurrentValues()
    {
        // The legacy property's "2000000" is counted as 2 whole units and the current one as 1
        // whole unit. That makes the sum 3e18, so the legacy amount is scaled up by 10^12.
        var legacy = new MoneyProperty(new Currency("Ether", "ETH", null, 18), Features(2023, 1, 1)) { Value = "2000000" };
        var current = new MoneyProperty(null!, Specs.Features) { Value = "1000000000000000000" };

        Assert.Equal("3000000000000000000", MoneyProperty.Sum(new[] { legacy, current }));
        // Summing an empty list gives "0".
        Assert.Equal("0", MoneyProperty.Sum(Array.Empty<MoneyProperty>()));

        // Rescaling from 18 to 6 decimals divides by 10^12, so 1e18 becomes 1,000,000 and still
        // reads as one unit.
        current.UpdateCurrencyDecimals(6);
        Assert.Equal(("1000000", 6), (current.Value, current.Currency.Decimals));
        Assert.Equal("1", current.DecimalValue);
    }

    [Fact]
    public void WorkflowFeatures_SwitchOnEachDeployDateAndOnZilliqa()
    {
        Assert.False(Features(2022, 10, 1).SupportsPagination);
        Assert.True(Features(2022, 11, 1).SupportsPagination);
        Assert.True(Features(2023, 8, 24).SupportsOnlyMine);
        Assert.False(Features(2023, 8, 26).SupportsOnlyMine);
        // Each pair of dates sits on either side of one feature's cutoff. SupportsOnlyMine is the
        // one flag that turns off after its cutoff rather than on.
        Assert.False(Features(2023, 8, 13).SupportsBigNumPayments);
        Assert.True(Features(2023, 8, 14).SupportsBigNumPayments);
        Assert.False(Features(2023, 9, 1).SupportsIndexedEvents);
        Assert.True(Features(2023, 9, 9).SupportsIndexedEvents);

        // On Zilliqa, big-number payments stay off. The decimals factor is 10^6, or 10^18 when the
        // second argument is true, and 10^24 when no deploy date is set.
        Assert.False(Features(2024, 1, 1, Blockchain.Zilliqa).SupportsBigNumPayments);
        Assert.Equal(BigInteger.Pow(10, 6), Features(2024, 1, 1, Blockchain.Zilliqa).GetCurrencyDecimals(null!));
        Assert.Equal(BigInteger.Pow(10, 18), Features(2024, 1, 1, Blockchain.Zilliqa).GetCurrencyDecimals(null!, true));
        Assert.Equal(BigInteger.Pow(10, 24), new WorkflowMetadata { SelectedChain = Blockchain.Zilliqa }.Features.GetCurrencyDecimals(null!));
        // With no deploy date on the default chain, passing true gives a factor of 1.
        Assert.Equal(BigInteger.One, Specs.Features.GetCurrencyDecimals(null!, true));
    }

    [Fact]
    public void GetPriceCharacter_PrefersTheWorkflowCurrencyOverTheChainsCoin()
    {
        var service = new NetworkService();
        var metadata = new WorkflowMetadata { SelectedChain = Blockchain.Zilliqa };

        // A workflow without its own currency shows the chain's coin symbol. A Currency line in
        // the spec takes precedence, and the NEAR chain switches the coin symbol.
        Assert.Equal("ZIL", service.GetPriceCharacter(Specs.Plain(), metadata));
        Assert.Equal("USDT", service.GetPriceCharacter(Specs.Read("Shop : Order;\nCurrency: Tether,USDT,0xdac1,6;\n;\n1:Open:;\n"), metadata));
        metadata.SelectedChain = Blockchain.NEAR;
        Assert.Equal("NEAR", service.GetPriceCharacter(Specs.Plain(), metadata));
    }
}
