/*
 * An extension method that renders a property reference as text in one of three styles chosen by
 * strategy. The base name is the property name, prefixed with the workflow's object name and "
 * Flow " when a workflow is given. Raw returns that name as is, Optimized converts it with
 * MemberHelper.ToMemberCase, and Compiler builds on Optimized through a recursive call.
 */
using System;
using System.Collections.Generic;
using Welrodex.App.Model.Helpers;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    public static class PropertyPrinter
    {
        public static string Print(
            this Property property, Workflow workflow,  ConditionPrintStrategy strategy, IPrinterDialect dialect,
            IList<Workflow> externalWorkflows = null, IList<Property> parameters = null, Property target = null)
        {
            // A null property yields an empty name, but the Compiler branch dereferences property,
            // so that strategy needs a non-null one.
            var name = workflow == null
                ? property?.Name ?? string.Empty
                : workflow.ObjectName + " Flow " + (property?.Name ?? string.Empty);
            switch (strategy)
            {
                case ConditionPrintStrategy.Raw:
                    return name;
                case ConditionPrintStrategy.Optimized:
                    return MemberHelper.ToMemberCase(name, true);
                case ConditionPrintStrategy.Compiler:
                    // A global property with no workflow becomes a getter call: "get", then the
                    // member-cased name, then "()". Otherwise, an item property that is not in
                    // parameters gets an "item." prefix, but only when no workflow is given.
                    return workflow != null || !property.IsGlobal
                            ? (property.IsItemProperty() && (parameters == null || !parameters.Contains(property))
                                ? (workflow == null ? "item." : string.Empty)
                                : string.Empty)
                              + Print(property, workflow, ConditionPrintStrategy.Optimized, dialect, externalWorkflows,
                                  parameters, target)
                            : "get" + MemberHelper.ToMemberCase(property.Name, false) + "()";
                default:
                    // Any other strategy value throws.
                    throw new ArgumentOutOfRangeException(nameof(strategy), strategy, null);
            }
        }
    }
}
