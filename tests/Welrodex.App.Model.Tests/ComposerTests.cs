/*
 * Tests the dapp composer: how a workflow group collects workflows and their deployed kinds, how
 * pages gain default properties, how layouts list widgets, and how widgets, buttons and group
 * transitions derive links, labels and properties.
 */
using Welrodex.App.Model;
using Welrodex.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for the dapp composer.
/// </summary>
public class ComposerTests
{
    /// <summary>
    /// Without kinds the workflow stays undeployed with kind Unknown; otherwise the first kind is
    /// the selected one.
    /// </summary>
    private static WorkflowMetadata Deployed(string project, params BlockchainKind[] kinds) =>
        new() { Project = project, DeployedAt = kinds.Length > 0 ? DateTimeOffset.UtcNow : null, SelectedBlockchainKind = kinds.FirstOrDefault() };

    [Fact]
    public void WorkflowGroupMetadata_KeepsOneEntryPerUrlAndReportsKindsEveryWorkflowIsDeployedTo()
    {
        var group = new WorkflowGroupMetadata { Name = "Cake Shop!", TagsList = "food, cake" };
        // An empty group reports both Evm and SubstrateContracts.
        Assert.Equal(new[] { BlockchainKind.Evm, BlockchainKind.SubstrateContracts }, group.GetDeployedKinds());

        group.Add(Deployed("Orders", BlockchainKind.Evm), Specs.Plain());
        // "orders" gives the same URL as "Orders", so the group keeps one entry for it.
        group.Add(Deployed("orders", BlockchainKind.Evm), Specs.Plain());
        group.Add(Deployed("Bakers", BlockchainKind.Evm), Specs.Plain());

        // "Cake Shop!" is lower-cased, the space and the "!" each become an underscore, and the
        // trailing underscore is trimmed.
        Assert.Equal(("cake_shop", "food, cake"), (group.Url, group.TagsList));
        Assert.Equal(new[] { "orders", "bakers" }, group.Urls);
        // Only kinds shared by every workflow remain, and both are on Evm.
        Assert.Equal(new[] { BlockchainKind.Evm }, group.GetDeployedKinds());

        group.Add(Deployed("Undeployed"), Specs.Plain());
        // A single undeployed workflow empties the shared kinds.
        Assert.Empty(group.GetDeployedKinds());
        // Removal matches the name regardless of case, leaving the two earlier workflows.
        group.Remove("UNDEPLOYED");
        Assert.Equal(2, group.Workflows.Count);
    }

    [Fact]
    public void EnsureProperties_AddsTheDefaultPagePropertiesOnce()
    {
        var page = new OneColumnPage { Title = "Main" };
        var workflows = new[] { Specs.Plain(header: "Sketch NFT : Sketch") };

        page.EnsureProperties(workflows);
        // The second call adds nothing, so each default appears once.
        page.EnsureProperties(workflows);

        Assert.Equal(new[] { "Welrodex user id", "account address", "sketch_nft__id", "sketch_nft__id", "sketch_nft__contract", "island" },
            page.PropertyInitialization.Select(p => p.Name));
        // The first two of the three entries derived from the workflow share a name but differ in
        // type.
        Assert.Equal(new[] { PagePropertyType.Url, PagePropertyType.Session, PagePropertyType.Welrodex }, page.PropertyInitialization.Skip(2).Take(3).Select(p => p.Type));
        // The user id entry starts out invalid, and the account address entry starts out valid.
        Assert.False(page.PropertyInitialization[0].IsValid);
        Assert.True(page.PropertyInitialization[1].IsValid);
    }

    [Fact]
    public void Layouts_FindWidgetsInChildOrderAndWidgetsCloneAndReadInputs()
    {
        var page = new HeaderAndFooterTwoPane();
        var widgets = Enumerable.Range(0, 4).Select(i => new WidgetLayoutItem { WorkflowUrl = "w" + i }).ToArray();
        ((RepeaterLayoutItemBase)page.Children[2]).Children.Add(widgets[3]);
        ((RepeaterLayoutItemBase)((RepeaterLayoutItemBase)page.Children[1]).Children[1]).Children.Add(widgets[2]);
        ((RepeaterLayoutItemBase)page.Children[0]).Children.Add(widgets[0]);
        ((RepeaterLayoutItemBase)page.Children[0]).Children.Add(widgets[1]);

        // Widgets come back in child and nesting order, not in the order they were added.
        Assert.Equal(widgets, page.GetWidgets());
        // A widget repeater throws when it is given a column direction.
        Assert.Throws<Exception>(() => new WidgetRepeaterLayoutItem().Direction = LayoutItemDirection.Column);

        var registration = new WidgetRegistration { Name = "Cakes", States = { "Open" }, Inputs = { new WidgetInput { Key = "rows", Value = "5" } }, Buttons = { new WidgetLoadButton { Title = "Load" } } };
        // The clone gets a new Id and no states, keeps the buttons and holds copies of the inputs.
        // "5" reads as 5, and a missing key gives the default.
        var clone = registration.CloneNew();
        Assert.NotEqual(registration.Id, clone.Id);
        Assert.Empty(clone.States);
        Assert.Equal("Load", clone.Buttons[0].Title);
        Assert.NotSame(registration.Inputs[0], clone.Inputs[0]);
        Assert.Equal(5, clone.GetInputOrDefault("rows", 1));
        Assert.Equal(1, clone.GetInputOrDefault("columns", 1));
    }

    [Fact]
    public void WidgetLayoutItem_FollowsItsLoadButtonAndGroupTransitionsLabelAndProperties()
    {
        var detail = new OneColumnPage { Title = "Detail" };
        var load = new WidgetLoadButton();
        load.GroupTransition.Tasks.Add(new WebHookTask());
        load.GroupTransition.Tasks.Add(new OpenPageTask { Page = detail, Title = "Stored" });
        var item = new WidgetLayoutItem { Widget = new WidgetRegistration { Buttons = { new WidgetAutoButton(), load } } };

        // The open-page task is found past the webhook task, and the load button takes the page's
        // title "Detail", not the task's "Stored".
        Assert.Same(detail, item.GetLoadButtonLink());
        Assert.Equal("Detail", item.GetLoadButton().Title);
        Assert.Equal("Load item", item.GetLoadButtonText());
        // Only the load button has a group transition; a bare item has none and no link.
        Assert.Single(item.GetGroupTransitions());
        Assert.Empty(new WidgetLayoutItem().GetGroupTransitions());
        Assert.Null(new WidgetLayoutItem().GetLoadButtonLink());

        var workflow = Specs.Plain("Name : string(),\nPrice : money(),", "'' => 'Open' : Create (Name);");
        var transition = new GroupTransition(workflow.Transitions[0]) { StaticProperties = { workflow.Properties[1] } };
        Assert.Equal("Create", transition.Label);
        // Setting the same custom label twice keeps it.
        transition.Label = "Order now";
        transition.Label = "Order now";
        Assert.Equal("Order now", transition.Label);
        // Setting the label back to the transition's name makes it follow later renames, as "Make"
        // shows.
        transition.Label = "Create";
        workflow.Transitions[0].Name = "Make";
        Assert.Equal("Make", transition.Label);
        // Static properties come before the transition's own parameters.
        Assert.Equal(new[] { "Price", "Name" }, transition.GetAllProperties().Select(p => p.Name));
    }
}
