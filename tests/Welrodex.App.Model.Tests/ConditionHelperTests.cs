/*
 * Tests condition parsing and printing: raw text, optimized member names and compiler code,
 * built-in names, dialect translation, culture-independent numbers, expression trees, and property
 * names across flows.
 */
using System.Globalization;
using System.Linq.Expressions;
using Welrodex.App.Model;
using Welrodex.App.Model.Helpers;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for condition expressions.
/// </summary>
public class ConditionHelperTests
{
    /// <summary>
    /// Fee is shared, which changes how the compiler reads it; Customer is a second flow whose
    /// Score conditions can name.
    /// </summary>
    private static readonly Workflow Order = Specs.Plain("Price : money(),\nFee : money(shared=yes),\nNft owner : address(),\nName : string(),");
    private static readonly Workflow Customer = Specs.Read("Crm : Customer;\nScore : integer(),\n;\n1:Active:;\n");

    /// <summary>
    /// Parses a condition against Order with Customer as the other flow, then prints it; dialect
    /// and parameters may stay null.
    /// </summary>
    private static string Print(string condition, ConditionPrintStrategy strategy, IPrinterDialect? dialect = null, IList<Property>? parameters = null) =>
        ConditionHelper.ToConditions(new PropertyCalculation { Condition = condition }, Order, new[] { Customer }, dialect!)
            .Print(strategy, dialect!, new[] { Customer }, parameters!, null!);

    [Fact]
    public void AConditionOverAPropertyPrintsRawAndForTheCompiler()
    {
        Assert.Equal("Price > 10", Print("Price > 10", ConditionPrintStrategy.Raw));
        // The compiler reads an own property as a member-cased field of item.
        Assert.Equal("item.price > 10", Print("Price > 10", ConditionPrintStrategy.Compiler));
    }

    [Fact]
    public void AToStringCallInAValidationReadFromASpecPrintsRawAndForTheCompiler()
    {
        // The validation comes from a parsed spec, so the ToString call has to survive parsing
        // unchanged.
        var workflow = Specs.Plain("Quantity : integer(),\nName : string(),", "'' => 'Open' : Create (Name) + VALIDATION(Check = Quantity.ToString() != Name);");
        var condition = ConditionHelper.ToConditions(workflow.Transitions[0].Validations[0], workflow, new List<Workflow>(), null!);

        Assert.Equal("Quantity.ToString() != Name", condition.Print(ConditionPrintStrategy.Raw, null!, new List<Workflow>(), null!, null!));
        Assert.Equal("item.quantity.ToString() != item.name", condition.Print(ConditionPrintStrategy.Compiler, null!, new List<Workflow>(), null!, null!));
        // Giving a dialect at parse time leaves the raw print unchanged.
        var translated = ConditionHelper.ToConditions(workflow.Transitions[0].Validations[0], workflow, new List<Workflow>(), new EnglishDialect());
        Assert.Equal("Quantity.ToString() != Name", translated.Print(ConditionPrintStrategy.Raw, null!, new List<Workflow>(), null!, null!));
    }

    [Fact]
    public void Print_NamesOwnGlobalAndOtherFlowsPropertiesByStrategy()
    {
        const string condition = "Nft owner == caller && Fee < Customer Flow Score";

        // Each side of && gets brackets. Raw keeps display names and optimized member-cases them.
        // The compiler prefixes plain properties with item., calls a getter for the shared Fee,
        // and joins the flow and property names for another flow's property.
        Assert.Equal("( Nft owner == caller ) && ( Fee < Customer Flow Score )", Print(condition, ConditionPrintStrategy.Raw));
        Assert.Equal("( nftOwner == caller ) && ( fee < customerFlowScore )", Print(condition, ConditionPrintStrategy.Optimized));
        Assert.Equal("( item.nftOwner == caller ) && ( getFee() < customerFlowScore )", Print(condition, ConditionPrintStrategy.Compiler));
        // Properties passed as parameters print without the item. prefix.
        Assert.Equal("nftOwner == caller", Print("Nft owner == caller", ConditionPrintStrategy.Compiler, parameters: Order.Properties));
    }

    [Fact]
    public void Print_TurnsBuiltInNamesConditionalsAndValidateCallsIntoText()
    {
        // The brackets are stripped before comparing. Built-in names print as spaced words, and
        // the literals true and false print as True and False.
        Assert.Equal("contract owner == caller || count >= 2", Print("contractowner == caller || count >= 2", ConditionPrintStrategy.Raw).Replace("( ", "").Replace(" )", ""));
        Assert.Equal("Price > now ? True : False", Print("Price > now ? true : false", ConditionPrintStrategy.Raw).Replace("( ", "").Replace(" )", ""));
        // A Validate call's argument gets spaces inside its brackets, and string literals keep
        // their quotes. "and" becomes &&, and blank input gives an empty string.
        Assert.Equal("Validate.NotEmpty( Name )", Print("Validate.NotEmpty(Name)", ConditionPrintStrategy.Raw));
        Assert.Equal("Name == \"x\"", Print("Name == \"x\"", ConditionPrintStrategy.Raw));
        Assert.Equal("( Price > 10 ) && ( Name == \"x y\" )", Print("Price > 10 and Name == \"x y\"", ConditionPrintStrategy.Raw));
        Assert.Equal(string.Empty, Print(" ", ConditionPrintStrategy.Raw));
    }

    [Fact]
    public void Print_WithADialectTranslatesBuiltInsAndBooleans()
    {
        var dialect = new EnglishDialect();

        // The dialect spaces out built-in names and writes True even for the compiler, while empty
        // prints as it is.
        Assert.Equal("workflow balance > random value", Print("workflowbalance > randomvalue", ConditionPrintStrategy.Raw, dialect));
        Assert.Equal("Name == empty", Print("Name == empty", ConditionPrintStrategy.Raw, dialect));
        Assert.Equal("True", Print("true", ConditionPrintStrategy.Compiler, dialect));
    }

    [Fact]
    public void Print_WritesFractionsWithAPointUnderAnyCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // German formatting uses a decimal comma, so getting 1.5 back shows invariant
            // formatting. The finally block restores the culture for other tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("Price > 1.5", Print("Price > 1.5", ConditionPrintStrategy.Raw));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void GetExpressionTree_DeclaresBuiltInsPropertiesAndOtherFlowsAndRejectsUnknownNames()
    {
        var tree = new PropertyCalculation { Condition = "Price + Customer Flow Score" }
            .GetExpressionTree(Order.FindProperty("Price")!, Order, new[] { Customer });

        // The parameters are the seven built-ins, then Order's properties member-cased in
        // declaration order, then the other flow's properties. A money property gives a decimal?
        // tree.
        Assert.Equal(new[] { "contractowner", "workflowbalance", "caller", "count", "randomvalue", "empty", "now", "price", "fee", "nftOwner", "name", "customerFlowScore" },
            tree.Parameters.Select(p => p.Name));
        Assert.Equal(typeof(decimal?), tree.ReturnType);
        // A name that matches nothing fails when the tree is built.
        Assert.ThrowsAny<Exception>(() => new ConditionalState { Condition = "Missing > 1" }.GetExpressionTree<bool>(Order, new List<Workflow>()));
    }

    [Fact]
    public void ConditionHelperPrint_BracketsTheWholeConditionAndGetOperandRejectsOtherNodes()
    {
        var printed = ConditionHelper.Print(new ConditionalState { Condition = "Price > 1" }, Order, ConditionPrintStrategy.Optimized, null!, new List<Workflow>(), null!, null!);

        // Unlike printing through ToConditions, this Print brackets even a single comparison.
        Assert.Equal("( price > 1 )", printed);
        Assert.Equal("%", ConditionHelper.GetOperand(ExpressionType.Modulo));
        // Power has no operator text and is rejected.
        Assert.Throws<ArgumentException>(() => ConditionHelper.GetOperand(ExpressionType.Power));
    }

    [Fact]
    public void PropertyPrinter_PrefixesAnotherFlowsObjectName()
    {
        var score = Customer.FindProperty("Score")!;

        // Raw printing puts "Customer Flow" before the property, and the compiler member-cases all
        // three words. With no flow given, a shared property still becomes a getter call.
        Assert.Equal("Customer Flow Score", PropertyPrinter.Print(score, Customer, ConditionPrintStrategy.Raw, null!));
        Assert.Equal("customerFlowScore", score.Print(Customer, ConditionPrintStrategy.Compiler, null!));
        Assert.Equal("getFee()", Order.FindProperty("Fee")!.Print(null!, ConditionPrintStrategy.Compiler, null!));
    }
}
