/*
 * Checks how WorkflowMetadata and a parsed workflow are kept in step: forking a spec into a new
 * draft, updating from a spec, and pushing metadata into a workflow. It also checks the values
 * derived from metadata, namely the partition key, tags and features.
 */
using Welrodex.App.Model;
using Welrodex.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for metadata and workflow in step.
/// </summary>
public class WorkflowMetadataTests
{
    private const string Spec = "Sketch NFT : Sketch : SKT;\nName : string(),\n;\n1:Open:;\n'' => 'Open' : Create (Name);\n";

    [Fact]
    public void NewFromSpec_ForksTheSpecIntoADraftAndSyncsTheMetadata()
    {
        var metadata = new WorkflowMetadata { Id = "1a2b3c4d5e", SelectedChain = Blockchain.Zilliqa, SelectedBlockchainKind = BlockchainKind.Evm, EditStep = WorkflowEditStep.Publish };

        // NewFromSpec appends the first eight characters of the Id to the project name and
        // rewrites the spec header and URL from it. It also recomposes the owner and resets the
        // edit step, chain and chain kind to Build, the local chain and Unknown.
        var copy = metadata.NewFromSpec(Spec);

        Assert.Equal("Sketch NFT 1a2b3c4d", copy.ProjectName);
        Assert.Equal(("Sketch NFT 1a2b3c4d", "Sketch", "SKT"), (metadata.Project, metadata.Object, metadata.Symbol));
        Assert.Equal("sketch_nft_1a2b3c4d", metadata.Url);
        Assert.Equal((WorkflowEditStep.Build, Blockchain.HardHatLocal, BlockchainKind.Unknown), (metadata.EditStep, metadata.SelectedChain, metadata.SelectedBlockchainKind));
        Assert.StartsWith("Sketch NFT 1a2b3c4d : Sketch : SKT", metadata.Spec);
        Assert.StartsWith("flowsketchnft1a2b3c4dsketch", metadata.Owner);
    }

    [Fact]
    public void UpdateFromSpec_KeepsTheRawSpecAndCopiesOnlyTheObjectName()
    {
        var metadata = new WorkflowMetadata { Project = "Other" };

        // UpdateFromSpec stores the spec text exactly as given and copies only the object name, so
        // Project keeps its value.
        var workflow = metadata.UpdateFromSpec(Spec);

        Assert.Equal(("Other", "Sketch", Spec), (metadata.Project, metadata.Object, metadata.Spec));
        Assert.Equal("Sketch NFT", workflow.ProjectName);
    }

    [Fact]
    public void SyncToWorkflow_PushesTheMetadataAndReserializes()
    {
        var workflow = Specs.Read(Spec);
        var metadata = new WorkflowMetadata { Project = "Cake Shop", Object = "Cake", Owner = "0xowner", Symbol = "CK" };

        // The workflow is passed by ref, so the method can give back a different instance. The
        // assertions read the variable after the call.
        metadata.SyncToWorkflow(ref workflow);

        Assert.Equal(("Cake Shop", "Cake", "0xowner", "CK"), (workflow.ProjectName, workflow.ObjectName, workflow.OwnerAddress, workflow.Symbol));
        Assert.StartsWith("Cake Shop : Cake : CK", metadata.Spec);
    }

    [Fact]
    public void PartitionKeyTagsAndFeatures_FollowTheMetadata()
    {
        var metadata = new WorkflowMetadata { IsPublic = true, TagsList = "art, ,nft," };

        // A public workflow with no deploy date is in the "testnet" partition and moves to
        // "gallery" once deployed. The early deploy date also turns big-number payments off.
        Assert.Equal("testnet", metadata.PartitionKey);
        Assert.True(metadata.Features.SupportsBigNumPayments);
        metadata.DeployedAt = new DateTimeOffset(2023, 1, 1, 0, 0, 0, TimeSpan.Zero);
        Assert.Equal("gallery", metadata.PartitionKey);
        Assert.False(metadata.Features.SupportsBigNumPayments);
        // Tags splits on commas, trims entries and drops blank ones. A tag added with a comma
        // loses it, and TagsList rejoins the tags with ", ".
        Assert.Equal(new[] { "art", "nft" }, metadata.Tags);
        metadata.Tags.Add("a,b");
        Assert.Equal("art, nft, ab", metadata.TagsList);
    }
}
