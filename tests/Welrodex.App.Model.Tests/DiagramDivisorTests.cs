/*
 * Tests how a workflow and a page group are laid out as grid sectors: item and state columns,
 * transition arcs with position and span, and links between pages.
 */
using Welrodex.App.Model;
using Welrodex.App.Model.Helpers;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for diagram layout.
/// </summary>
public class DiagramDivisorTests
{
    [Fact]
    public void DivideWorkflow_PlacesTheItemStatesAndTransitionsOnTheGrid()
    {
        // States Open, Paid and Done have Ids 1 to 3. The four transitions are a start, a self
        // loop on Open, a skip from Open to Done and a step back from Done to Paid.
        var workflow = Specs.Read("Shop : Order;\nName : string(),\n;\n1:Open:,\n2:Paid:,\n3:Done:;\n" +
                                  "'' => 'Open' : Create ();\n'Open' => 'Open' : Edit ();\n'Open' => 'Done' : Finish ();\n'Done' => 'Paid' : Reopen ();");

        var sectors = new DiagramDivisor().Divide(workflow, "cake.png");

        // The item sector sits at X 0, shows the image and points to the first state.
        Assert.Equal((0, SectorType.Item, "cake.png", "Open"), (sectors[0].X, sectors[0].Type, sectors[0].Text, sectors[0].NextState.Name));
        Assert.Equal(new[] { "Open", "Paid", "Done" }, sectors.Where(s => s.Type == SectorType.State).Select(s => s.Text));
        // The last state, Done, sits at column 3 and has no next state.
        Assert.Equal((3, 3, (State?)null), (sectors[3].X, sectors[3].State.Id, sectors[3].NextState));
        var transitions = sectors.Where(s => s.Type == SectorType.Transition).ToDictionary(s => s.Text, s => (s.X, s.Y, s.Span));
        // The self loop on Open has Y -1 and span 0.
        Assert.Equal((1, -1, 0), transitions["Edit"]);
        Assert.Equal((0, 0, 1), transitions["Create"]);
        Assert.Equal((2, 0, -1), transitions["Reopen"]);
        // Create spans one column from the item, Reopen steps one column back from Done to Paid,
        // and Finish skips Paid with Y 1 and span 2.
        Assert.Equal((1, 1, 2), transitions["Finish"]);
    }

    [Fact]
    public void DivideGroup_LinksALoadButtonToTheLaterPageItOpens()
    {
        var first = new OneColumnPage { Title = "Catalog" };
        var middle = new OneColumnPage { Title = "Cart" };
        var last = new OneColumnPage { Title = "Detail" };
        var load = new WidgetLoadButton { Title = "Open" };
        // The first task carries an expression and opens Cart; the second opens Detail, two pages
        // on from Catalog.
        load.GroupTransition.Tasks.Add(new OpenPageTask { Page = middle, Expression = "x" });
        load.GroupTransition.Tasks.Add(new OpenPageTask { Page = last });
        var auto = new WidgetAutoButton { GroupTransitions = { new GroupTransition { TransitionName = "Refresh" } } };
        var widget = new WidgetLayoutItem { Widget = new WidgetRegistration { Name = "Cakes", Buttons = { load, auto } } };
        ((RepeaterLayoutItemBase)first.Children[0]).Children.Add(widget);
        var group = new WorkflowGroupMetadata { Pages = { first, middle, last } };

        var sectors = new DiagramDivisor().Divide(group);

        Assert.Equal(new[] { "Catalog", "Cart", "Detail" }, sectors.Where(s => s.Type == SectorType.Page).Select(s => s.Text));
        Assert.Same(middle, sectors[0].NextPage);
        var links = sectors.Where(s => s.Type == SectorType.GroupTransition).ToList();
        // The auto button's Refresh arc stays on the first page with Y -1. The load link joins the
        // widget and button names and spans two pages, from Catalog to Detail.
        Assert.Equal(("Refresh", 0, -1, 0), (links[0].Text, links[0].X, links[0].Y, links[0].Span));
        Assert.Equal(("Cakes Open", 0, 1, 2), (links[1].Text, links[1].X, links[1].Y, links[1].Span));
        Assert.Same(widget, links[1].Widget);
    }

    [Fact]
    public void DivideGroup_WithoutPagesGivesOneEmptyItem()
    {
        // A group without pages still yields one item sector.
        var sector = Assert.Single(new DiagramDivisor().Divide(new WorkflowGroupMetadata()));

        Assert.Equal(SectorType.Item, sector.Type);
    }
}
