/*
 * Checks the Markdown that HumanReadablePrinter renders in English, both for a whole workflow and
 * for single transitions. Each test parses a spec through Specs, renders it with one shared
 * printer, and asserts on exact sentences. Any change to wording, backticks, escaping or blank
 * lines in the output breaks these assertions. The first test covers the Shop spec end to end, and
 * the others build small specs to reach branches that Shop does not use.
 */
using Welrodex.App.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for Markdown documentation.
/// </summary>
public class HumanReadablePrinterTests
{
    /// <summary>
    /// A single printer serves every test and holds no per-call state that the tests rely on. The
    /// dialect passed in supplies the English phrasing that the assertions match.
    /// </summary>
    private static readonly HumanReadablePrinter Printer = new(new EnglishDialect());

    [Fact]
    public void Print_DocumentsPropertiesStatesAndEveryPartOfEachTransition()
    {
        // An empty list of related workflows is passed, so anything in the Shop spec that refers
        // to other flows is rendered from the spec alone.
        var markdown = Printer.Print(Specs.Read(Specs.Shop), Array.Empty<Workflow>());

        Assert.Contains("* `Name` (String)", markdown);
        // Line endings are normalised to "\n" so that the blank line between the heading and the
        // first list item matches on any platform.
        Assert.Contains("The workflow has these global properties:\n\n* `Fee` (Money)", markdown.ReplaceLineEndings("\n"));
        Assert.Contains("The workflow includes 3 states:", markdown);
        Assert.Contains("This transition creates a new object and puts it into `Open` state.", markdown);
        Assert.Contains("* `Kind` (Type)", markdown);
        Assert.Contains("The condition ``Quantity > 0`` needs to be true or the following error will be returned: *\"Quantity check\"*.", markdown);
        // The spec writes this as "Price [multiply] Quantity [minus] Fee [divide] 2". The printer
        // turns the bracket words into operators and puts Price * Quantity and Fee / 2 in
        // parentheses of their own.
        Assert.Contains("* `Total` = `( Price * Quantity ) - ( Fee / 2 )`", markdown);
        Assert.Contains("This transition triggers the `issue_invoice` event. The standard used is `ARC-1` with version `1.0.0`.", markdown);
        // The DESCRIPTION text "Orders & returns" comes out with its ampersand HTML-escaped.
        Assert.Contains("Orders &amp; returns", markdown);
        Assert.Contains("Access is specifically restricted to the user with the address from the `Buyer` property.", markdown);
        Assert.Contains("A payment in the amount of `Total` is made from caller to the address specified in the `Seller` property.", markdown);
        Assert.Contains("* `Id` (Integer) - Order identifier", markdown);
        Assert.Contains("a call to an external method in the `crm` workflow through the `Deliver` transition on the `Evm` blockchain.", markdown);
        Assert.Contains("The call will **only** be done if the following is true: `Total > 1`.", markdown);
        // Split returns one more piece than there are separators, so subtracting one counts the
        // `---` occurrences, and three are expected.
        Assert.Equal(3, markdown.Split("---").Length - 1);
    }

    [Fact]
    public void PrintTransition_NamesBothBranchesOfAConditionalState()
    {
        var workflow = Specs.Read(Specs.Shop);

        // Transitions[1] is Pay, whose CONDITION clause falls back to Cancelled. The trailing
        // false is expected to leave out the anchor tag, which the DoesNotContain below checks.
        var markdown = Printer.PrintTransition(workflow, Array.Empty<Workflow>(), workflow.Transitions[1], false);

        Assert.DoesNotContain("<a name=", markdown);
        Assert.Contains("leads to the state `Paid`. But only if the condition `Total > 10` is true; otherwise it leads to state `Cancelled`.", markdown);
    }

    [Fact]
    public void PrintTransition_ListsChecksAndCalculationsOnOtherFlowsData()
    {
        // Passing this workflow as a related one lets the printer resolve "Customer Flow Score" in
        // the checks and calculations below.
        var customer = Specs.Read("Crm : Customer;\nScore : integer(),\n;\n1:Active:;\n");
        var workflow = Specs.Plain("Customer : fk(fk=crm),\nRating : integer(),\nFee : money(shared=yes),",
            "'Open' => 'Closed' : Close () + VALIDATION(Good customer = Customer Flow Score > 5) + CALCULATED(Rating = Customer Flow Score [plus] 1) + CALCULATED(Fee = 2);");

        var markdown = Printer.PrintTransition(workflow, new[] { customer }, workflow.Transitions[0]).ReplaceLineEndings("\n");

        Assert.Contains("The following checks involving data from other smart-contracts are done next:\n\n* The condition ``Customer Flow Score > 5``", markdown);
        // Fee is declared shared=yes, so its assignment is phrased as setting a global variable
        // rather than as a `name = value` bullet.
        Assert.Contains("The following calculations involving data from other smart-contracts will be done next:\n\n* `Rating` = `Customer Flow Score + 1`\n* Set global variable `Fee` to `2`", markdown);
        // The validation reads data from another flow, so it is listed only under the
        // cross-contract heading and not under the ordinary checks heading.
        Assert.DoesNotContain("The following checks are done before", markdown);
    }

    [Fact]
    public void PrintTransition_DescribesAllowancesMintingAndOtherAccessRights()
    {
        // Mint is internal and carries two payments: an approve-allowance payment to the workflow
        // and an allowance payment from Buyer to the owner. Airdrop is a second internal creating
        // transition, and Close requires any of several roles.
        var workflow = Specs.Plain("Price : money(),\nBuyer : address(),",
            "'' => 'Open' : Mint () + ASSERT_ACCESS(internal=true) + PAY(Workflow, Price, approveallowance, ) + PAY(Workflow owner, Price, allowance, Buyer);\n'' => 'Open' : Airdrop () + ASSERT_ACCESS(internal=true);\n'Open' => 'Closed' : Close () + ASSERT_ACCESS(multiple=Buyer,Workflow owner);");

        var mint = Printer.PrintTransition(workflow, Array.Empty<Workflow>(), workflow.Transitions[0]);
        var airdrop = Printer.PrintTransition(workflow, Array.Empty<Workflow>(), workflow.Transitions[1]);
        var close = Printer.PrintTransition(workflow, Array.Empty<Workflow>(), workflow.Transitions[2]);

        Assert.Contains("This transition is the internal **Mint transition**", mint);
        Assert.Contains("Only transitions from the same workflow can call this transition.", mint);
        Assert.Contains("First, an allowance in the amount of `Price` is approved to the workflow.", mint);
        Assert.Contains("A payment in the amount of `Price` is made from the address specified in the `Buyer` property to the workflow owner.", mint);
        // Airdrop also qualifies as an internal creating transition, but the printer names Mint as
        // the one preferred.
        Assert.Contains("Another transition (Mint) will be preferred though.", airdrop);
        Assert.Contains("Access only granted if caller is in any of these roles: Buyer, Workflow owner.", close);
    }
}
