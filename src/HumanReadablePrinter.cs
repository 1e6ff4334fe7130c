/*
 * Renders a workflow model as Markdown documentation. Print writes headings for item properties,
 * global properties and states, then appends PrintTransition's section for each transition, each
 * followed by a rule. PrintTransition builds a section from an optional anchor, mint notes, source
 * and target states, allowances, parameters and access rules. It continues with the checks and
 * calculations from the base class's ProcessCalculatedFields, then events, external calls and
 * payments. The protected overrides give the PrinterBase hooks English wording: names and
 * conditions in back quotes, assertions and global setters as sentences, and empty strings for
 * return types and flow.
 */
using System.Text;
using System.Web;
using Welrodex.App.Model.Helpers;
using Welrodex.App.Model.Services;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model;

public class HumanReadablePrinter : PrinterBase
{
    /// <summary>
    /// The dialect handed to the base constructor, also kept here for the PropertyPrinter and
    /// condition Print calls in the overrides.
    /// </summary>
    private readonly IPrinterDialect _dialect;

    /// <summary>
    /// A null workflow gives an empty string. externalWorkflows is only forwarded to
    /// PrintTransition.
    /// </summary>
    public string Print(Workflow? workflow, Workflow[] externalWorkflows)
    {
        var fullOutput = new StringBuilder();

        if (workflow is null)
        {
            return string.Empty;
        }

        // ObjectName may be null; the ?. leaves the name in the heading blank instead of throwing.
        fullOutput.AppendLine($"# Auto-generated documentation for the {workflow.ObjectName?.ToLower()} workflow");
        fullOutput.AppendLine(
            $"This workflow handles '{workflow.ObjectName}' objects and is part of the '{workflow.ProjectName}' project.");

        fullOutput.AppendLine();

        fullOutput.AppendLine("## Properties");
        fullOutput.AppendLine("The object has the following properties:");
        fullOutput.AppendLine();

        // IsItemProperty selects the per-object properties; global ones get their own list below.
        foreach (var prop in workflow.Properties.Where(x => x.IsItemProperty()))
        {
            fullOutput.AppendLine($"* `{prop.Name}` ({prop.Type})");
        }

        fullOutput.AppendLine();

        // The global section, heading included, is left out entirely when no property is global.
        if (workflow.Properties.Any(x => x.IsGlobal))
        {
            fullOutput.AppendLine("The workflow has these global properties:");
            fullOutput.AppendLine();
            foreach (var prop in workflow.Properties.Where(x => x.IsGlobal))
            {
                fullOutput.AppendLine($"* `{prop.Name}` ({prop.Type})");
            }
            fullOutput.AppendLine();
        }

        fullOutput.AppendLine("## States");
        fullOutput.AppendLine($"The workflow includes {workflow.States.Count} states:");
        fullOutput.AppendLine();
        foreach (var state in workflow.States)
        {
            fullOutput.AppendLine($"* {state.Name}");
        }

        fullOutput.AppendLine();
        fullOutput.AppendLine("## Transitions");

        //Now go through all the transitions and list the summed up blocks
        foreach (var transition in workflow.Transitions)
        {
            // Every transition section, the last one too, is followed by a horizontal rule.
            fullOutput.Append(PrintTransition(workflow, externalWorkflows, transition));
            
            fullOutput.AppendLine("---");
        }

        return fullOutput.ToString();
    }

    /// <summary>
    /// Builds the Markdown for one transition; passing false for withHyperlinks leaves out the HTML
    /// anchor.
    /// </summary>
    public string PrintTransition(Workflow workflow,  Workflow[] externalWorkflows, Transition transition, bool withHyperlinks = true)
    {
        var fullOutput = new StringBuilder();
        if (withHyperlinks)
        {
            // The anchor tran_ plus the member-cased name gives the section a link target. The !
            // asserts that Name is not null here.
            fullOutput.AppendLine("<a name=\"tran_" +
                                  MemberHelper.ToMemberCase(transition.Name!, true, "") +
                                  "\"></a>");
        }
        
        fullOutput.AppendLine($"### Transition: '{transition.Name}'");
        
        //Add the transition for minting information
        if (transition.IsPrivateMint(workflow))
        {
            fullOutput.AppendLine("#### Transition for minting");
            fullOutput.AppendLine();
            var mintTransition = workflow.GetMintTransition();
            // Among private-mint transitions, only the one returned by GetMintTransition is called
            // the preferred Mint transition; any other is described as a fallback.
            if (transition.Name == mintTransition?.Name)
            {
                fullOutput.AppendLine(
                    "This transition is the internal **Mint transition**, which can be used by calls from base classes such as ERC404.");
            }
            else
            {
                // If GetMintTransition returns null, the name inside the parentheses is empty.
                fullOutput.AppendLine(
                    "This transition is a transition which *could* be used by calls from base classes such as ERC404. Another transition (" +
                    mintTransition?.Name + ") will be preferred though.");
            }
        }

        if (!string.IsNullOrWhiteSpace(transition.Description))
        {
            fullOutput.AppendLine("#### Notes");
            fullOutput.AppendLine();
            // The description is HTML-encoded, so markup in the user's text shows as literal text
            // instead of being rendered.
            fullOutput.AppendLine(HttpUtility.HtmlEncode(transition.Description));
        }

        // Everything below runs inside the try, so a failure at any step cuts the section short
        // there while keeping the header and notes already written.
        try
        {
            // Id and Status are left out of the stored-update list printed later; Id is described
            // separately as a parameter.
            var propsWithoutStatus =
                transition.Properties.Where(p => p.Name != "Id"
                                                 && p.Name != "Status").ToList();

            var toState = transition.ToState?.Name;
            var text = string.Empty;
            // For a conditional target, the true branch is reported as the destination and the
            // false branch is added in a trailing sentence. Example: condition x > 0 with states A
            // and B reads "leads to the state `A`. But only if the condition `x > 0` is true;
            // otherwise it leads to state `B`."
            if (transition.ToState is ConditionalState condition)
            {
                text = $" But only if the condition `{condition.Condition}` is true; otherwise it leads to state `{condition.FalseState?.Name}`.";
                toState = condition.TrueState?.Name;
            }

            // A null FromState marks a transition that creates a new object.
            if (transition.FromState == null)
            {
                fullOutput.AppendLine($"This transition creates a new object and puts it into `" +
                                      toState +
                                      "` state." + text);
            }
            else
            {
                fullOutput.AppendLine(
                    $"This transition begins from `{transition.FromState?.Name}` and leads to the state `{toState}`." +
                    text);
            }

            fullOutput.AppendLine();

            //Write down allowance preparations
            if (transition.Payment.Any(x => x.FundsOrigin == PaymentFundsOrigin.ApproveAllowance))
            {
                foreach (var payment in transition.Payment.Where(x =>
                             x.FundsOrigin == PaymentFundsOrigin.ApproveAllowance))
                {
                    // The recipient wording depends on the address property's type: the workflow
                    // itself, the workflow owner, or the named property.
                    if (payment.AddressProperty is WorkflowAddressProperty)
                    {
                        fullOutput.AppendLine(
                            $"First, an allowance in the amount of `{payment.ValueProperty?.Name}` is approved to the workflow.");
                    }
                    else if (payment.AddressProperty is WorkflowAddressOwnerProperty)
                    {
                        fullOutput.AppendLine(
                            $"First, an allowance in the amount of `{payment.ValueProperty?.Name}` is approved to the workflow owner.");
                    }
                    else
                    {
                        fullOutput.AppendLine(
                            $"First, an allowance in the amount of `{payment.ValueProperty?.Name}` is approved to the address specified in the `{payment.AddressProperty?.Name}` property.");
                    }
                }

                fullOutput.AppendLine();
            }

            //If the transition has parameters, write those down
            if (transition.Properties.Count > 0 || transition.FromState != null)
            {
                fullOutput.AppendLine("#### Transition Parameters");
                fullOutput.AppendLine(
                    "For this transition, the following parameters are required: ");
                fullOutput.AppendLine();

                // Transitions that act on an existing object also take its Id, which is not in
                // Properties, so their list is printed even when Properties is empty.
                if (transition.FromState != null)
                {
                    fullOutput.AppendLine($"* `Id` (Integer) - {workflow.ObjectName} identifier");
                }

                foreach (var prop in transition.Properties)
                {
                    // Parameters show the type's enum description, while the other property lists
                    // print the raw Type value.
                    fullOutput.AppendLine($"* `{prop.Name}` ({prop.Type.GetEnumDescription()})");
                }

                fullOutput.AppendLine();
            }

            // Off-chain transitions and open access get no restrictions section. The switch takes
            // the first matching case, so the global RestrictedAccessRight case has to stay before
            // the general one.
            if (!transition.IsOffChainTransition() && transition.AccessRight is not OpenAccessRight)
            {
                fullOutput.AppendLine("#### Access Restrictions");
                // A right type that no case matches leaves only the heading and a blank line.
                switch (transition.AccessRight)
                {
                    case WorkflowAccessRight flow:
                        fullOutput.AppendLine($"Access is exclusively provided to the workflow at URL: `{flow.FlowUrl}`.");
                        break;
                    case RestrictedAccessRight ar when ar.Address?.IsGlobal is true:
                        fullOutput.AppendLine(
                            $"Access is specifically restricted to the user with the address from the `{ar.Address?.Name}` global property. Global properties must be configured by the smart contract owner.");
                        break;
                    case RestrictedAccessRight ar:
                        // Only a RestrictedAddressProperty adds the pre-registered clause;
                        // otherwise that interpolated part is empty.
                        fullOutput.AppendLine(
                            $"Access is specifically restricted to the user with the address from the `{ar.Address?.Name}` property. If `{ar.Address?.Name}` property is not yet set{(ar.Address is RestrictedAddressProperty ? " (and if address is a pre-registered " + ar.Address?.Name + ")" : string.Empty)} then the method caller becomes the objects `{ar.Address?.Name}`.");
                        break;
                    case OwnerAccessRight:
                        fullOutput.AppendLine(
                            "Access is exclusively limited to the owner of the workflow.");
                        break;
                    case MultipleAddressAccessRight multiple:
                        fullOutput.AppendLine(
                            "Access only granted if caller is in any of these roles: " +
                            string.Join(", ", multiple.Addresses.Select(x => x.Name)) +
                            ".");
                        break;
                    case InternalAccessRight:
                        fullOutput.AppendLine("Only transitions from the same workflow can call this transition.");
                        break;
                }

                fullOutput.AppendLine();
            }

            // Of the seven tuple parts, only the assertions, external checks, calculations and
            // external calculations are used; the other three are discarded.
            var (assert, externalChecks, _, calculations, externalCalculation, _, _) =
                ProcessCalculatedFields(workflow, externalWorkflows, transition);

            // One shared heading covers the blocks below and is printed if any of them will print;
            // non-transient properties are the ones written on chain.
            if (propsWithoutStatus.Any(x => x.Transient is false) ||
                calculations.Any() ||
                externalCalculation.Any() || assert.Any() ||
                externalChecks.Any())
            {
                fullOutput.AppendLine("#### Checks and updates");
            }

            if (assert.Any())
            {
                fullOutput.AppendLine(
                    "The following checks are done before any changes take place:");
                fullOutput.AppendLine();
                // Blank assertion strings are skipped, so the bullet list can be shorter than
                // assert, or even empty under its heading.
                foreach (var item in assert.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    fullOutput.AppendLine($"* {item}");
                }

                fullOutput.AppendLine();
            }

            if (propsWithoutStatus.Any(x => x.Transient is false))
            {
                fullOutput.AppendLine("The following properties will be updated on blockchain:");
                fullOutput.AppendLine();
                foreach (var prop in propsWithoutStatus.Where(x => x.Transient is false))
                {
                    fullOutput.AppendLine($"* `{prop.Name}` ({prop.Type})");
                }

                fullOutput.AppendLine();
            }

            if (calculations.Any())
            {
                fullOutput.AppendLine("The following calculations will be done and updated:");
                fullOutput.AppendLine();
                // calculations is one string. Any() checks that it has characters, and splitting
                // on CRLF gives one bullet per non-blank line. Example: "a = b\r\n\r\nc = d" gives
                // two bullets, while lines separated by a bare LF stay in one bullet.
                foreach (var item in calculations.Split("\r\n")
                             .Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    fullOutput.AppendLine($"* {item}");
                }

                fullOutput.AppendLine();
            }

            if (externalChecks.Any())
            {
                fullOutput.AppendLine(
                    "The following checks involving data from other smart-contracts are done next:");
                fullOutput.AppendLine();
                foreach (var item in externalChecks.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    fullOutput.AppendLine($"* {item}");
                }

                fullOutput.AppendLine();
            }

            if (externalCalculation.Any())
            {
                fullOutput.AppendLine(
                    "The following calculations involving data from other smart-contracts will be done next:");
                fullOutput.AppendLine();
                foreach (var item in
                         externalCalculation.Split("\r\n").Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    fullOutput.AppendLine($"* {item}");
                }

                fullOutput.AppendLine();
            }

            // The heading sits inside the loop, so two events give two Events Triggered
            // subsections.
            foreach (var evnt in transition.Events)
            {
                fullOutput.AppendLine($"#### Events Triggered");
                fullOutput.AppendLine(
                    $"This transition triggers the `{evnt.Event}` event. The standard used is `{evnt.Standard}` with version `{evnt.Version}`.");
                fullOutput.AppendLine();
            }

            //Add any external calls
            if (transition.Rpc.Any())
            {
                fullOutput.AppendLine("#### External Method Calls");

                foreach (var rpc in transition.Rpc)
                {
                    fullOutput.AppendLine(
                        $"This transition involves a call to an external method in the `{rpc.ExternalWorkflow?.ProjectName}` workflow through the `{rpc.ExternalTransition?.Name}` transition on the `{rpc.SelectedBlockchainKind}` blockchain.");
                    // The condition sentence is added only when the call has non-blank condition
                    // text.
                    if (!string.IsNullOrWhiteSpace(rpc.Condition?.Condition))
                    {
                        fullOutput.AppendLine(
                            $"The call will **only** be done if the following is true: `{rpc.Condition.Condition}`.");
                    }

                    fullOutput.AppendLine();
                }
            }

            // Every payment that is not an allowance approval is reported here at the end; the
            // approvals were listed near the top.
            var repaymentPayments = transition.Payment.Where(x => x.FundsOrigin != PaymentFundsOrigin.ApproveAllowance)
                .ToList();
            if (repaymentPayments.Any())
            {
                fullOutput.AppendLine("#### Payment Process");
                // The number of payments is stated only when there is more than one.
                if (repaymentPayments.Count > 1)
                {
                    fullOutput.AppendLine(
                        $"At the end of the transition {repaymentPayments.Count} payments are made.");
                    fullOutput.AppendLine();
                }
                else
                {
                    fullOutput.AppendLine("In the end a payment is made.");
                }

                foreach (var payment in repaymentPayments)
                {
                    // An allowance payment names the property that holds the payer address; any
                    // other origin uses its lower-cased enum description as the source.
                    var source = payment.FundsOrigin == PaymentFundsOrigin.Allowance
                        ? "the address specified in the `" + payment.FromAddressProperty?.Name + "` property"
                        : payment.FundsOrigin.GetEnumDescription().ToLower();
                    if (payment.AddressProperty is WorkflowAddressProperty)
                    {
                        fullOutput.AppendLine(
                            $"A payment in the amount of `{payment.ValueProperty?.Name}` is made from {source} to the workflow.");
                    }
                    else if (payment.AddressProperty is WorkflowAddressOwnerProperty)
                    {
                        fullOutput.AppendLine(
                            $"A payment in the amount of `{payment.ValueProperty?.Name}` is made from {source} to the workflow owner.");
                    }
                    else
                    {
                        fullOutput.AppendLine(
                            $"A payment in the amount of `{payment.ValueProperty?.Name}` is made from {source} to the address specified in the `{payment.AddressProperty?.Name}` property.");
                    }

                    fullOutput.AppendLine();
                }
            }

            fullOutput.AppendLine();
        }
        catch (Exception e)
        {
            fullOutput.AppendLine();
            // The exception is not rethrown. It is written to standard output, and the section
            // built so far is returned after a blank line.
            Console.Out.WriteLine(e.ToString());
        }

        return fullOutput.ToString();
    }

    public HumanReadablePrinter(IPrinterDialect dialect) : base(dialect)
    {
        _dialect = dialect;
    }

    /// <summary>
    /// The workflow address and owner address print as fixed phrases. Any other property goes
    /// through PropertyPrinter with the raw strategy and is wrapped in back quotes as inline code.
    /// </summary>
    protected override string GetPropertyName(Property property, Workflow? workflow, Workflow[]? externalWorkflows)
    {
        if (property is WorkflowAddressProperty)
        {
            return "Current workflow address";
        }

        if (property is WorkflowAddressOwnerProperty)
        {
            return "Current workflow owner address";
        }

        return "`" + PropertyPrinter.Print(property, workflow, ConditionPrintStrategy.Raw,
            _dialect, externalWorkflows) + "`";
    }

    /// <summary>
    /// Return types and flow (below) add nothing to the English output, so both give empty strings.
    /// </summary>
    protected override string GetReturnType(PropertyType propertyType, bool withMemory = false)
    {
        return string.Empty;
    }

    protected override string GetFlow(Workflow? workflow)
    {
        return string.Empty;
    }

    protected override string GetGlobalSetter(Property property, string calculation)
    {
        // Passing null for the workflow and external workflows gives PropertyPrinter no workflow
        // context for this name.
        return $@"Set global variable {GetPropertyName(property, null, null)} to {calculation}";
    }

    protected override string GetCalculationPrintout(Workflow[] externalWorkflows, ConditionBase? conditions,
        IList<Property> parameters,
        Property target)
    {
        // The condition is printed raw with the dialect and the target property, then wrapped in
        // back quotes; parameters is not used.
        return "`" + conditions.Print(ConditionPrintStrategy.Raw, _dialect, externalWorkflows, null, target) + "`";
    }

    protected override string GetAssertion(Property forProperty, string calculation)
    {
        // The property's Name is used as the error text. Quotes are stripped so they cannot close
        // the surrounding quotes, so a name Not "ready" shows as *"Not ready"*.
        return $"""
                The condition `{calculation}` needs to be true or the following error will be returned: *"{forProperty.Name?.Replace("\"", "")}"*.
                """;
    }
}
