/*
 * Turns a transition's calculations and validations into lines of generated code, leaving the
 * target language to an IPrinterDialect and to subclasses. Subclasses supply property names, type
 * names and the expression that reaches another workflow. The dialect supplies indentation, line
 * endings, the assertion call and address formatting. ProcessCalculatedFields sorts the printed
 * lines into validation, item, local and global groups, then emits reads of properties held by
 * other workflows.
 */
using Welrodex.App.Model.Helpers;
using Welrodex.App.Model.Validators;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model.Services;

public abstract class PrinterBase
{
    /// <summary>
    /// Set once by the constructor and used for every printed line and condition.
    /// </summary>
    private IPrinterDialect _dialect;

    protected PrinterBase(IPrinterDialect dialect)
    {
        _dialect = dialect;
    }

    protected abstract string GetPropertyName(Property property, Workflow workflow, Workflow[] externalWorkflows);
    protected abstract string GetReturnType(PropertyType propertyType, bool withMemory = false);
    protected abstract string GetFlow(Workflow workflow);

    protected (List<string> validationLines, List<string> itemLines, List<string> externalCalculations, string local, string global, List<string> externalFlows, bool containsValidation) ProcessCalculatedFields(
        Workflow workflow, Workflow[] externalWorkflows, Transition transition)
    {

        // List of common calculation (i.e. in nextStatus) to be extracted and added to the function definition
        var validationLines = new List<string>();
        // Validation lines whose conditions read another workflow's properties go here instead of
        // into validationLines.
        var itemLines = new List<string>();

        var localVariableLines = new List<string>();
        var globalVariableLines = new List<string>();
        // methodLines starts as the local list and switches to the global list at the first
        // condition that reads another workflow. It never switches back, so that calculation and
        // every later one in this loop are written to the global list.
        var methodLines = localVariableLines;

        var externalFlows = new List<string>();

        var containsValidation = false;

        //process the calculation
        IDictionary<Workflow, HashSet<Property>> externalUsedProperties =
            new Dictionary<Workflow, HashSet<Property>>();

        // Calculations are visited before validations, and entries with no property or a blank
        // condition are skipped; the flag records which source each entry came from.
        foreach (var (isValidation, calculation) in transition.Calculations.Select(x => (false, x))
                     .Concat(transition.Validations.Select(x => (true, x)))
                     .Where(x => x.Item2.Property != null && !string.IsNullOrWhiteSpace(x.Item2.Condition)))
        {
            var property = calculation.Property;
            var conditions = ConditionHelper.ToConditions(calculation, property, workflow, externalWorkflows, _dialect);
            // Lazy query of the property conditions that point at another workflow, grouped per
            // workflow; it is evaluated again by the Any check below.
            var externallyUsed = conditions.OfType<PropertyCondition>().Where(x => x.Workflow != null).GroupBy(x => x.Workflow);

            foreach (var group in externallyUsed)
            {
                // A HashSet per workflow ensures a property read by several conditions is fetched
                // only once.
                if (!externalUsedProperties.ContainsKey(group.Key))
                {
                    externalUsedProperties[group.Key] = new HashSet<Property>();
                }

                foreach (var p in group.Select(x => x.Property).Distinct())
                {
                    externalUsedProperties[group.Key].Add(p);
                }

                methodLines = globalVariableLines;
            }

            // Only validations pass the transition's parameters to the printer; calculations pass
            // null.
            string calculationPrintout = GetCalculationPrintout(externalWorkflows, conditions, isValidation ? transition.Properties : null, property);

            if (isValidation)
            {
                // Any printed validation containing "Validate." sets the flag that is returned as
                // the last tuple element.
                if(!string.IsNullOrWhiteSpace(calculationPrintout) && calculationPrintout.Contains("Validate."))
                {
                    containsValidation = true;
                }

                var line = _dialect.ScopedIntent + GetAssertion(property, calculationPrintout) + _dialect.LineEnding;

                if (externallyUsed.Any())
                {
                    itemLines.Add(line);
                }
                else
                {
                    validationLines.Add(line);
                }
            }
            else
            {
                if (property is AddressProperty)
                {
                    calculationPrintout = _dialect.FormatAddress(calculationPrintout);
                }

                // Global properties that are not transition parameters get a setter line, which
                // can be emitted alongside the transient or item assignment below.
                if (property.IsGlobal && (transition.Properties.Contains(property) == false))
                {
                    methodLines.Add(_dialect.ScopedIntent + GetGlobalSetter(property, calculationPrintout) + _dialect.LineEnding);
                }

                // Transient properties that are not parameters become a new local variable with a
                // memory qualifier, while item properties are assigned in place.
                if (property.Transient && (transition.Properties.Contains(property) == false))
                {
                    methodLines.Add(_dialect.ScopedIntent + GetInlineVariableDefinition(property, null, null, true) + " = " + calculationPrintout + _dialect.LineEnding);
                }
                else if (property.IsItemProperty())
                {
                    methodLines.Add(_dialect.ScopedIntent + GetPropertyName(property, null, null) + " = " + calculationPrintout + _dialect.LineEnding);
                }
            }
        }

        // populate external calculated values
        var externalCalculations = new List<string>();
        foreach (var wp in externalUsedProperties)
        {
            var externalFlow = wp.Key;
            // The foreign-key property whose FlowUrl matches the external workflow supplies the
            // argument of each getter call below.
            var foreignKeyProperty = workflow.Properties.OfType<ForeignKeyProperty>().FirstOrDefault(x => x.FlowUrl == externalFlow.Url);
            foreach (var property in wp.Value)
            {
                if (externalFlow.ProjectName == workflow.ProjectName)
                {
                    //same project - generate exact call
                    externalCalculations.Add($"{_dialect.ScopedIntent}{GetInlineVariableDefinition(property, externalFlow, externalWorkflows, true)} = get{MemberHelper.ToMemberCase(property.Name)}({GetPropertyName(foreignKeyProperty, null, null)});");
                }
                else
                {
                    //grab the interface and call method
                    var externalFlowName = MemberHelper.ToMemberCase(externalFlow.ObjectName + " Flow", true);
                    // One declaration is added per property read, and Distinct at return collapses
                    // the repeats.
                    var externalFlowDef = $"IExternal{externalFlow.Url} {externalFlowName} = {GetFlow(externalFlow)};";
                    externalFlows.Add(externalFlowDef);
                    externalCalculations.Add($"{_dialect.ScopedIntent}{GetInlineVariableDefinition(property, externalFlow, externalWorkflows, true)} = {externalFlowName}.get{MemberHelper.ToMemberCase(property.Name)}({GetPropertyName(foreignKeyProperty, null, null)});");
                }
            }
        }

        // Local and global lines are joined with CRLF into single blocks, while the other lists
        // stay as separate lines.
        return (validationLines, itemLines, externalCalculations, string.Join("\r\n", localVariableLines),
            string.Join("\r\n", globalVariableLines), externalFlows.Distinct().ToList(), containsValidation);
    }

    protected virtual string GetAssertion(Property forProperty, string calculationPrintout)
    {
        // Double quotes are removed from the property name so it fits inside the message literal;
        // for example, Total "net" becomes Total net, and a null name gives an empty message.
        return $"{_dialect.AssertionMethod}({calculationPrintout}, \"{forProperty.Name?.Replace("\"","")}\")";
    }

    protected virtual string GetCalculationPrintout(Workflow[] externalWorkflows, ConditionBase conditions, IList<Property> parameters, Property target)
    {
        return conditions.Print(ConditionPrintStrategy.Compiler, _dialect, externalWorkflows, parameters, target);
    }

    protected virtual string GetGlobalSetter(Property property, string calculationPrintout)
    {
        // The assigned member is an underscore followed by the member-case property name.
        return $"_{MemberHelper.ToMemberCase(property.Name, true)} = {calculationPrintout}";
    }

    protected internal virtual string GetInlineVariableDefinition(Property property, Workflow workflow, Workflow[] externalWorkflows, bool withMemory)
    {
        // Joins the type and the name with one space, and withMemory is passed on to the type
        // printer.
        return $"{GetReturnType(property.Type, withMemory)} {GetPropertyName(property, workflow, externalWorkflows)}";
    }
}
