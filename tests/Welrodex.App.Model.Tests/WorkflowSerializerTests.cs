/*
 * Tests that spec text parses into the workflow model and that WorkflowSerializer writes text
 * which parses back to the same model. Most tests build a workflow with Specs.Read or Specs.Plain,
 * serialize it, read the text again and compare either fields or a second serialization. Together
 * they cover the sections of a spec: header, currency, properties, states, and transition clauses
 * such as access rights, RPC calls, payments, conditions and descriptions.
 */
using Welrodex.App.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for spec import and export.
/// </summary>
public class WorkflowSerializerTests
{
    /// <summary>
    /// Checks every section of the shared Shop spec, then that serialize, read and serialize again
    /// yields identical text.
    /// </summary>
    [Fact]
    public void Deserialize_ReadsEverySection_AndSerializeWritesTextThatReadsBackTheSame()
    {
        var workflow = Specs.Read(Specs.Shop);

        // Packing fields into tuples lets one assertion compare several values at once.
        Assert.Equal(("Shop", "Order", "ORD"), (workflow.ProjectName, workflow.ObjectName, workflow.Symbol));
        Assert.Equal(new[] { "ERC721" }, workflow.Interfaces);
        Assert.Equal(("USDT", 6), (workflow.Currency!.Symbol, workflow.Currency.Decimals));
        Assert.Equal(new[] { "OpenZeppelinV5" }, workflow.Dependencies);
        Assert.Equal(new[] { "Small", "Large" }, workflow.FindProperty<EnumProperty>("Kind")!.EnumValues);
        var quantity = workflow.FindProperty<IntegerProperty>("Quantity")!;
        Assert.Equal((1, 10, true), (quantity.MinValue, quantity.MaxValue, quantity.IsIndexed));
        // Assert.Same proves that a property referenced by name resolves to the workflow's own
        // property instance.
        Assert.Same(workflow.FindProperty("Token"), workflow.FindProperty<MoneyProperty>("Price")!.TokenAddress);
        Assert.Equal("USDT", workflow.FindProperty<MoneyProperty>("Total")!.Currency.Symbol);
        Assert.Same(workflow.FindProperty("Buyer"), workflow.States[1].Owner);

        var create = workflow.Transitions[0];
        // A null FromState marks the first transition, the one that creates the object.
        Assert.Null(create.FromState);
        Assert.Equal(new[] { "Name", "Kind", "Quantity", "Price" }, create.Properties.Select(p => p.Name));
        Assert.Equal("Orders & returns", create.Description);
        Assert.Equal(("Quantity check", "Quantity > 0"), (create.Validations[0].Property.Name, create.Validations[0].Condition));
        var invoice = Assert.IsType<IssueInvoiceTransitionEvent>(Assert.Single(create.Events));
        Assert.Same(workflow.FindProperty("Buyer"), invoice.To);

        var pay = workflow.Transitions[1];
        Assert.Same(workflow.FindProperty("Buyer"), Assert.IsType<RestrictedAccessRight>(pay.AccessRight).Address);
        Assert.Equal((PaymentFundsOrigin.TransitionCaller, "Seller", "Total"),
            (pay.Payment[0].FundsOrigin, pay.Payment[0].AddressProperty.Name, pay.Payment[0].ValueProperty.Name));

        var rpc = Assert.Single(workflow.Transitions[2].Rpc);
        Assert.Equal(("0xabc.def", "crm", "Deliver", "Total > 1"),
            (rpc.Address, rpc.ExternalWorkflow.ProjectName, rpc.ExternalTransition.Name, rpc.Condition!.Condition));
        // The second RPC parameter resolves to the caller-address property kind, not a named
        // workflow property.
        Assert.IsType<CallerAddressProperty>(rpc.Parameters[1].Property);

        var serializer = new WorkflowSerializer();
        var text = serializer.Serialize(workflow);
        // The comparison is between two serializer outputs, not against Specs.Shop, so any layout
        // in the source spec that the serializer rewrites does not fail the test.
        Assert.Equal(text, serializer.Serialize(Specs.Read(text)));
    }

    [Fact]
    public void Deserialize_DecodesMinusMultiplyAndDivideInCalculations()
    {
        // Single also asserts that the first transition has exactly one calculation.
        var calculation = Specs.Read(Specs.Shop).Transitions[0].Calculations.Single();

        Assert.Equal("Total", calculation.Property.Name);
        Assert.Equal("Price * Quantity - Fee / 2", calculation.Condition);
    }

    [Fact]
    public void Deserialize_DropsAPropertyOfUnknownType()
    {
        var workflow = Specs.Read(Specs.Shop);

        // The property of unknown type is skipped, and 'Due' still comes last, so the properties
        // after it are read normally.
        Assert.Null(workflow.FindProperty("Weird"));
        Assert.Equal("Due", workflow.Properties.Last().Name);
    }

    [Theory]
    [InlineData("onlyowner=true", typeof(OwnerAccessRight))]
    [InlineData("internal=true", typeof(InternalAccessRight))]
    [InlineData("restricted=Buyer", typeof(RestrictedAccessRight))]
    [InlineData("flow=crm", typeof(WorkflowAccessRight))]
    [InlineData("multiple=Buyer,Workflow owner", typeof(MultipleAddressAccessRight))]
    public void AccessRights_SurviveARoundTrip(string access, Type expected)
    {
        // Each case puts one ASSERT_ACCESS form on a single Open-to-Closed transition and expects
        // its clause to be written back verbatim.
        var workflow = Specs.Plain("Buyer : address(),", $"'Open' => 'Closed' : Close () + ASSERT_ACCESS({access});");

        var text = new WorkflowSerializer().Serialize(workflow);

        Assert.Contains($"ASSERT_ACCESS({access})", text);
        Assert.IsType(expected, Specs.Read(text).Transitions[0].AccessRight);
    }

    [Fact]
    public void Rpc_WithNoParametersOrWithOperatorsInItsConditionReadsBackAndIsWrittenTheSame()
    {
        // An empty Condition= and call() with no arguments must give an RPC with no parameters
        // that is written back unchanged.
        var workflow = Specs.Plain(transitions: "'Open' => 'Closed' : Close () + RPC(Condition=,Route=HardHatLocal.Evm.0xabc.crm.Ping.call());");

        Assert.Empty(Assert.Single(workflow.Transitions[0].Rpc).Parameters);
        var text = new WorkflowSerializer().Serialize(workflow);
        Assert.Contains("RPC(Condition=,Route=HardHatLocal.Evm.0xabc.crm.Ping.call())", text);
        Assert.Equal(text, new WorkflowSerializer().Serialize(Specs.Read(text)));

        // A condition with parentheses and '+' must read back unchanged after a second round trip.
        workflow.Transitions[0].Rpc[0].Condition = new PropertyCalculation { Property = new BooleanProperty { Name = "-" }, Condition = "(count + 1) > 2" };
        Assert.Equal("(count + 1) > 2", Specs.Read(new WorkflowSerializer().Serialize(workflow)).Transitions[0].Rpc[0].Condition.Condition);
    }

    [Fact]
    public void Payments_KeepEachFundsOriginAndTheWorkflowAddresses()
    {
        // Four PAY clauses, one for each funds origin, with 'Workflow' and 'Workflow owner' used
        // as special address names.
        var workflow = Specs.Plain("Buyer : address(),\nPrice : money(),",
            "'Open' => 'Closed' : Close () + PAY(Workflow, Price, approveallowance, ) + PAY(Buyer, Price, allowance, Workflow owner) + PAY(Workflow owner, Price, workflow, ) + PAY(Buyer, Price, transitioncaller, );");

        var payments = Specs.Read(new WorkflowSerializer().Serialize(workflow)).Transitions[0].Payment;

        // Sorting both sides means each PaymentFundsOrigin value must appear exactly once among
        // the payments, whatever their order.
        Assert.Equal(Enum.GetValues<PaymentFundsOrigin>().OrderBy(x => x), payments.Select(x => x.FundsOrigin).OrderBy(x => x));
        Assert.IsType<WorkflowAddressProperty>(payments[0].AddressProperty);
        Assert.IsType<WorkflowAddressOwnerProperty>(payments[1].FromAddressProperty);
        // Index 3 still being the Buyer payment shows that clause order survives the round trip.
        Assert.Equal("Buyer", payments[3].AddressProperty.Name);
    }

    [Fact]
    public void Condition_GivesAConditionalStateThatSurvivesARoundTripWithEncodedOperators()
    {
        var workflow = Specs.Plain("Price : money(),",
            "'Open' => 'Open' : Check () + CONDITION(Big, Price [plus] 1 > 10, Closed);");

        var state = Assert.IsType<ConditionalState>(workflow.Transitions[0].ToState);
        Assert.Equal(("Big", "Price + 1 > 10", "Open", "Closed"), (state.Name, state.Condition, state.TrueState.Name, state.FalseState.Name));

        var reread = Specs.Read(new WorkflowSerializer().Serialize(workflow));
        Assert.Equal("Price + 1 > 10", Assert.IsType<ConditionalState>(reread.Transitions[0].ToState).Condition);
    }

    [Fact]
    public void RoundTrip_KeepsNoInterfacesAndAMarkedUpDescription()
    {
        var workflow = Specs.Plain(transitions: "'' => 'Open' : Create (Name) + DESCRIPTION(Tom & \"Jerry\" <3);");
        // Appending '; 1+1' adds a semicolon and a plus, which the serializer has to encode so
        // that reading the text back does not end the clause early.
        workflow.Transitions[0].Description += "; 1+1";

        var reread = Specs.Read(new WorkflowSerializer().Serialize(workflow));

        // A spec with no interfaces reads back as an empty collection, not null.
        Assert.Empty(reread.Interfaces);
        Assert.Equal("Tom & \"Jerry\" <3; 1+1", reread.Transitions[0].Description);
    }

    [Fact]
    public void Serialize_LeavesOutTransitionsWithoutATargetAndWritesNativeCurrencyNowhere()
    {
        var workflow = Specs.Plain();
        // The added transition has a FromState but no ToState.
        workflow.Transitions.Add(new Transition { Name = "Broken", FromState = workflow.States[0] });

        var text = new WorkflowSerializer().Serialize(workflow);

        Assert.DoesNotContain("Broken", text);
        Assert.DoesNotContain("Currency:", text);
        // A workflow whose Currency is null writes no Currency line and still reads back with
        // Currency null.
        Assert.Null(Specs.Read(text).Currency);
    }

    [Fact]
    public void Deserialize_CurrencyWithTwoValuesTakesTheNameAsSymbolAnd18Decimals()
    {
        // With only a name and an address, the name also serves as symbol and decimals default to
        // 18; a header without a symbol leaves Symbol null.
        var workflow = Specs.Read("Shop : Order;\nCurrency: DAI,0x6b17;\nPrice : money(),\n;\n1:Open:;\n");

        Assert.Equal(("DAI", "DAI", "0x6b17", 18), (workflow.Currency!.Name, workflow.Currency.Symbol, workflow.Currency.Address, workflow.Currency.Decimals));
        Assert.Null(workflow.Symbol);
        Assert.Empty(workflow.Interfaces);
    }
}
