/*
 * Exercises MetadataService as a catalog of icons, default layouts, event types, contract
 * interfaces and supported chains. The interface and chain answers depend on the workflow's header
 * interfaces, its Dependencies and the metadata's SelectedChain. The tests therefore change those
 * between calls and query again.
 */
using Welrodex.App.Model;
using Welrodex.App.Model.Services;
using Welrodex.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for the builder catalog.
/// </summary>
public class MetadataServiceTests
{
    private static readonly MetadataService Service = new();

    [Fact]
    public void Catalog_GivesIconsLayoutsStandardPropertiesAndEventTypes()
    {
        Assert.Contains(Service.GetIcons(), icon => icon.Icon == "pizza");
        Assert.Equal(new[] { "layout_1row", "layout_1row_2col", "layout_2col_1row", "layout_1row_2col_1row" }, Service.GetDefaultLayouts().Select(p => p.LayoutType));
        // Each call to GetDefaultLayouts returns new layout instances, so editing one result does
        // not affect the next.
        Assert.NotSame(Service.GetDefaultLayouts().First(), Service.GetDefaultLayouts().First());
        Assert.Equal("issue_invoice", Assert.IsType<IssueInvoiceTransitionEvent>(Assert.Single(Service.GetEventTypes())).Event);

        var workflow = Specs.Plain("Image : image(),\nStatus : integer(),\nPrice : money(),\nName : string(),");
        // GetInterfaceProperties reorders the properties: they are declared as Image, Status,
        // Price, Name and come back as Status, Name, Price, Image.
        Assert.Equal(new[] { "Status", "Name", "Price", "Image" }, workflow.GetInterfaceProperties().Select(p => p.Name));
    }

    [Fact]
    public void GetApplicableInterfaces_FollowsTheDependencyAndChain()
    {
        var workflow = Specs.Plain("Buyer : restrictedaddress(),", header: "Shop : Order : ORD : ERC721,Initializable");
        var metadata = new WorkflowMetadata { SelectedChain = Blockchain.HardHatLocal };

        // On the local chain with default dependencies, the expected list starts with
        // Initializable, then Ownable and AccessControl, then ERC721, and ends with WorkflowBase.
        Assert.Equal(new[] { "Initializable", "Ownable", "AccessControl", "ERC721", "WorkflowBase" },
            Service.GetApplicableInterfaces(workflow, metadata).Select(x => x.Name));

        // Adding the OpenZeppelinV4 dependency removes Initializable and moves WorkflowBase to the
        // front. The ERC721 entry, at index 3, then has a URL under the V4 base constant.
        workflow.Dependencies.Add("OpenZeppelinV4");
        var v4 = Service.GetApplicableInterfaces(workflow, metadata);
        Assert.Equal(new[] { "WorkflowBase", "Ownable", "AccessControl", "ERC721" }, v4.Select(x => x.Name));
        Assert.StartsWith(MetadataService.OpenZeppelinV4Base, v4[3].URL);

        metadata.SelectedChain = Blockchain.NEAR_Testnet;
        // Once the chain is NEAR testnet, this ERC721 workflow has no applicable interfaces.
        Assert.Empty(Service.GetApplicableInterfaces(workflow, metadata));
    }

    [Fact]
    public void TokenAndChainInterfaces_LeaveNearWithoutTokensAndOpenZeppelin()
    {
        Assert.Empty(Service.GetTokenInterfaces(Blockchain.NEAR));
        Assert.Equal("ERC20", Assert.Single(Service.GetTokenInterfaces(Blockchain.Zilliqa)).Name);
        Assert.Equal(new[] { "NEP171", "JavascriptSDK" }, Service.GetInterfaces(Blockchain.NEAR_Testnet, null).Select(x => x.Name));
        // Initializable is offered on the local chain without a URL, and IsUpgradeable reports
        // false for it.
        Assert.Null(Service.GetInterfaces(Blockchain.HardHatLocal, null).Single(x => x.Name == "Initializable").URL);
        Assert.False(MetadataService.IsUpgradeable("Initializable"));
    }

    [Fact]
    public void GetSupportedChainsFor_OffersNearTestnetOnlyToPlainNativeCurrencyWorkflows()
    {
        // A plain workflow and one that declares NEP171 both get all three chains.
        Assert.Equal(new[] { Blockchain.HardHatLocal, Blockchain.Zilliqa, Blockchain.NEAR_Testnet },
            Service.GetSupportedChainsFor(Specs.Plain()));
        Assert.Equal(new[] { Blockchain.HardHatLocal, Blockchain.Zilliqa, Blockchain.NEAR_Testnet },
            Service.GetSupportedChainsFor(Specs.Plain(header: "Shop : Order : ORD : NEP171")));
        Assert.DoesNotContain(Blockchain.NEAR_Testnet, Service.GetSupportedChainsFor(Specs.Plain(header: "Shop : Order : ORD : ERC721")));

        // A workflow with its own Currency line is not offered NEAR testnet. The validator's
        // reason names the currency symbol.
        var token = Specs.Read("Shop : Order;\nCurrency: Tether,USDT,0xdac1,6;\nName : string(),\n;\n1:Open:;\n");
        Assert.DoesNotContain(Blockchain.NEAR_Testnet, Service.GetSupportedChainsFor(token));
        Assert.False(Validators.ChainCompatibilityValidator.IsNearSupported(token, out var reason));
        Assert.Contains("USDT", reason);
    }
}
