/*
 * Checks how a workflow lists and binds the workflows it references, how it chooses its mint
 * transition, and how it derives its URL and owner account from its names.
 */
using Welrodex.App.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for cross-workflow links.
/// </summary>
public class RelatedWorkflowTests
{
    [Fact]
    public void GetRelatedAndSetRelated_BindExternalCallsToTheLoadedWorkflows()
    {
        // Close refers to crm through an RPC route and to billing through flow access. Bill calls
        // billing through RPC.
        var workflow = Specs.Plain("Customer : fk(fk=crm),\nName : string(),\nAmount : money(),",
            "'Open' => 'Closed' : Close () + ASSERT_ACCESS(flow=billing) + RPC(Condition=,Route=HardHatLocal.Evm.0xabc.crm.Deliver.call(Item = Name));\n'Open' => 'Open' : Bill () + RPC(Condition=,Route=HardHatLocal.Evm.0xdef.billing.Charge.call(Sum = Amount));");
        var crm = Specs.Read("Crm : Customer;\nItem : string(),\n;\n1:Active:;\n'' => 'Active' : Deliver (Item);\n");

        // Each referenced project is listed once, in order of first appearance, even though
        // billing appears twice.
        Assert.Equal(new[] { "crm", "billing" }, workflow.GetRelated());

        // Only crm is supplied. Its RPC is bound to crm's transition, and the Item parameter is
        // bound to crm's property. The billing reference still gets a workflow object that carries
        // its project name.
        workflow.SetRelated(new[] { crm });
        var delivered = workflow.Transitions[0].Rpc[0];
        Assert.Same(crm, delivered.ExternalWorkflow);
        Assert.Same(crm.Transitions[0], delivered.ExternalTransition);
        Assert.Same(crm.Properties[0], delivered.Parameters[0].ExternalParameter);
        Assert.Equal("billing", workflow.Transitions[1].Rpc[0].ExternalWorkflow.ProjectName);
    }

    [Fact]
    public void GetMintTransition_PrefersMintAmongPrivateMints()
    {
        var workflow = Specs.Plain(transitions: "'' => 'Open' : Airdrop () + ASSERT_ACCESS(internal=true);\n'' => 'Open' : Create (Name) + ASSERT_ACCESS(internal=true);\n'' => 'Open' : MINT () + ASSERT_ACCESS(internal=true);\n'' => 'Open' : Mint ();");

        // Among the internal creating transitions, "MINT" wins, so the name match ignores case.
        // The public Mint is not considered.
        Assert.Equal("MINT", workflow.GetMintTransition()!.Name);
        workflow.Transitions.RemoveAt(2);
        // Without it, the first internal creating transition, Airdrop, is chosen. A spec with no
        // internal creating transition gives null.
        Assert.Equal("Airdrop", workflow.GetMintTransition()!.Name);
        Assert.Null(Specs.Plain().GetMintTransition());
    }

    [Fact]
    public void OwnerAddress_ComposesAFreshAccountUntilOneIsSet()
    {
        var workflow = Specs.Plain(header: "Sketch NFT : Sketch");

        Assert.Equal("sketch_nft", workflow.Url);
        // Until OwnerAddress is set, it is composed from "flow", the lowercased project and object
        // names without spaces, and five hex digits.
        Assert.Matches("^flowsketchnftsketch[0-9a-f]{5}$", workflow.OwnerAddress);
        workflow.OwnerAddress = "owner";
        // Once an owner is set, the network name is appended to it as a suffix.
        Assert.Equal("owner.testnet", workflow.GetOwnerAddressInNetwork("testnet"));
    }
}
