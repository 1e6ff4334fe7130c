/*
 * Turns a condition's text into an expression tree with Dynamic LINQ, then converts that tree into
 * ConditionBase nodes that can be printed in a target dialect. GetExpressionTree declares a fixed
 * set of built-in names plus one parameter per workflow and external-flow property, normalizes
 * spaces in the text and parses it with the requested return type. ToConditions walks the
 * resulting expression recursively. It maps parameters to leaf or property nodes, binary and
 * conditional nodes to composites, constants to formatted text, and method calls to call nodes.
 * The Print overloads chain these steps: parse, convert, then print the node tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Linq.Dynamic.Core.CustomTypeProviders;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model.Helpers
{
    public static class ConditionHelper
    {
        /// <summary>
        /// T is wrapped as nullable, so GetExpressionTree&lt;bool&gt; asks the parser for a bool?
        /// result.
        /// </summary>
        public static LambdaExpression GetExpressionTree<T>(this IHaveCalculation condition, Workflow workflow,
            IList<Workflow> externalFlows) where T : struct
        {
            return condition.GetExpressionTree(workflow, typeof(T?), externalFlows);
        }

        /// <summary>
        /// The return type comes from the target property's own type.
        /// </summary>
        public static LambdaExpression GetExpressionTree(this IHaveCalculation condition, Property forProperty,
            Workflow workflow, IList<Workflow> externalFlows) =>
            GetExpressionTree(condition, workflow, forProperty.Type.ToNetType(), externalFlows);

        private static LambdaExpression GetExpressionTree(this IHaveCalculation condition, Workflow workflow,
            Type returnType, IList<Workflow> externalFlows)
        {
            // A blank or whitespace-only condition yields null, which ToConditions turns into an
            // EmptyCondition.
            if (string.IsNullOrWhiteSpace(condition.Condition))
            {
                return null;
            }

            // Built-in names come first. Conditions refer to them by these joined lowercase names,
            // and ToConditions maps them back to their leaf nodes by the same names.
            var parameterExpressions = new List<ParameterExpression>
            {
                Expression.Parameter(typeof(string), "contractowner"),
                Expression.Parameter(typeof(decimal), "workflowbalance"),
                Expression.Parameter(typeof(string), "caller"),
                Expression.Parameter(typeof(long), "count"),
                Expression.Parameter(typeof(int), "randomvalue"),
                Expression.Parameter(typeof(string), "empty"),
                Expression.Parameter(typeof(long), "now")
            };
            // Local property names pass through ToMemberCase, matching the keys
            // ToPropertyCondition looks up later.
            foreach (var property in workflow.Properties)
            {
                parameterExpressions.Add(Expression.Parameter(property.Type.ToNetType(),
                    property.Name.ToMemberCase()));
            }

            // An external property is named from the flow's object name, the word Flow and the
            // property name, passed through ToMemberCase. ToPropertyCondition builds the same key
            // to find it again, so the two spellings must stay in step.
            foreach (var flow in externalFlows)
            {
                foreach (var property in flow.Properties)
                {
                    parameterExpressions.Add(Expression.Parameter(property.Type.ToNetType(),
                        (flow.ObjectName + " Flow " + property.Name).ToMemberCase()));
                }
            }

            // Spaces outside string literals are stripped before parsing, so multi-word names reach
            // the parser only in their joined member-case form; the word operators and, or and not
            // keep a space on each side.
            return DynamicExpressionParser.ParseLambda(new ParsingConfig
                {
                    ResolveTypesBySimpleName = true,
                    AllowEqualsAndToStringMethodsOnObject = true,
                    CustomTypeProvider = new TestCustomTypesProvider()
                },
                parameterExpressions.ToArray(),
                returnType,
                Regex.Replace(condition.Condition, @"""(?:[^""\\]|\\.)*""|\b(and|or|not)\b| ",
                    m => m.Value == " " ? "" : m.Groups[1].Success ? " " + m.Value + " " : m.Value));
        }

        /// <summary>
        /// Supplies, as types a condition may call, those in this assembly marked with
        /// DynamicLinqType, such as Validate.
        /// </summary>
        public class TestCustomTypesProvider : DefaultDynamicLinqCustomTypeProvider
        {
            public TestCustomTypesProvider() : base(true)
            {
            }

            public override HashSet<Type> GetCustomTypes() => FindTypesMarkedWithDynamicLinqTypeAttribute(
                new[] { GetType().Assembly }
            ).ToHashSet();
        }

        /// <summary>
        /// These static methods can be used within conditions as a means of doing validation. 
        /// As these methods are used within the model, they throw at runtime specifically NotImplementedExceptions (their model implementations).
        /// </summary>
        [DynamicLinqType]
        public static class Validate
        {
            /// <summary>
            /// The parser needs only the signature to type-check a call such as
            /// Validate.NotEmpty(name). ToConditions then turns that call into a
            /// UtilityMethodCallCondition named "Validate.NotEmpty".
            /// </summary>
            public static bool NotEmpty(string x) { throw new NotImplementedException(); }
            public static bool OnlyAlphaNum(string x) { throw new NotImplementedException(); }
            public static bool OnlyAlphaNumAndSpace(string x) { throw new NotImplementedException(); }
            public static bool NoSpacePadding(string x) { throw new NotImplementedException(); }
        }
        
        /// <summary>
        /// Maps a binary node type to the symbol printed between operands; Increment also prints as
        /// "+". Any other type, e.g. ExpressionType.Power, throws ArgumentException, which surfaces
        /// from ToConditions.
        /// </summary>
        public static string GetOperand(ExpressionType method)
        {
            switch (method)
            {
                case ExpressionType.Add: return "+";
                case ExpressionType.AndAlso: return "&&";
                case ExpressionType.Divide: return "/";
                case ExpressionType.Equal: return "==";
                case ExpressionType.GreaterThan: return ">";
                case ExpressionType.GreaterThanOrEqual: return ">=";
                case ExpressionType.LessThan: return "<";
                case ExpressionType.LessThanOrEqual: return "<=";
                case ExpressionType.OrElse: return "||";
                case ExpressionType.Multiply: return "*";
                case ExpressionType.Increment: return "+";
                case ExpressionType.NotEqual: return "!=";
                case ExpressionType.Subtract: return "-";
                case ExpressionType.Modulo: return "%";
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Always parses the condition with a bool? return type, whatever the calculation's
        /// TargetType says.
        /// </summary>
        public static string Print
        (
            IHaveCalculation conditionalState,
            Workflow workflow,
            ConditionPrintStrategy strategy,
            IPrinterDialect dialect,
            IList<Workflow> externalFlows,
            IList<Property> parameters,
            Property target
        ) => Print(conditionalState.GetExpressionTree<bool>(workflow, externalFlows), workflow, strategy, dialect,
            externalFlows, parameters, target);

        /// <summary>
        /// Without a target property, the condition is printed as a bool? expression; with one, the
        /// property's type sets the return type.
        /// </summary>
        public static string Print
        (
            IHaveCalculation conditionalState,
            Property forProperty,
            Workflow workflow,
            ConditionPrintStrategy strategy,
            IPrinterDialect dialect,
            IList<Workflow> externalFlows,
            IList<Property> parameters,
            Property target
        )
        {
            if (forProperty == null)
            {
                return Print(conditionalState.GetExpressionTree<bool>(workflow, externalFlows), workflow, strategy,
                    dialect, externalFlows, parameters, target);
            }

            return Print(conditionalState.GetExpressionTree(forProperty, workflow, externalFlows), workflow, strategy,
                dialect, externalFlows, parameters, target);
        }

        /// <summary>
        /// ToConditions on a bare expression leaves IsRoot false, so a top-level pair or
        /// conditional printed here comes out in parentheses, e.g. "( a &gt; 1 )".
        /// </summary>
        public static string Print
        (
            Expression expression,
            Workflow workflow,
            ConditionPrintStrategy strategy,
            IPrinterDialect dialect,
            IList<Workflow> externalFlows,
            IList<Property> parameters,
            Property target
        ) => ToConditions(expression, workflow, externalFlows, dialect).Print(strategy, dialect, externalFlows,
            parameters, target);

        /// <summary>
        /// Unlike Print, this overload falls back to TargetType or bool when forProperty is null,
        /// and it marks the returned node as root.
        /// </summary>
        public static ConditionBase ToConditions
        (
            IHaveCalculation conditionalState,
            Property forProperty,
            Workflow workflow,
            IList<Workflow> externalFlows,
            IPrinterDialect dialect
        )
        {
            if (forProperty == null)
            {
                return ToConditions(conditionalState, workflow, externalFlows, dialect);
            }

            var root = ToConditions(conditionalState.GetExpressionTree(forProperty, workflow, externalFlows),
                workflow, externalFlows, dialect);
            root.IsRoot = true;
            return root;
        }

        public static ConditionBase ToConditions
        (
            IHaveCalculation conditionalState,
            Workflow workflow,
            IList<Workflow> externalFlows,
            IPrinterDialect dialect
        )
        {
            // TargetType takes priority; without one, the return type is a plain bool rather than
            // the bool? used by GetExpressionTree<bool>.
            var root = ToConditions(
                conditionalState.GetExpressionTree(workflow, conditionalState.TargetType ?? typeof(bool),
                    externalFlows),
                workflow, externalFlows, dialect);
            // Setting IsRoot drops the outer parentheses. A null expression tree still produces an
            // EmptyCondition, which gets the flag too.
            root.IsRoot = true;
            return root;
        }

        public static ConditionBase ToConditions
        (
            Expression expression,
            Workflow workflow,
            IList<Workflow> externalFlows,
            IPrinterDialect dialect
        )
        {
            if (expression == null)
            {
                return new EmptyCondition { Dialect = dialect };
            }

            // The lambda wrapper from ParseLambda is skipped; only its body is converted.
            if (expression is LambdaExpression lambda)
            {
                return ToConditions(lambda.Body, workflow, externalFlows, dialect);
            }

            // Every unary node is replaced by its operand, so conversions the parser inserts, such
            // as to the nullable return type, leave no trace in the output.
            if (expression is UnaryExpression unary)
            {
                return ToConditions(unary.Operand, workflow, externalFlows, dialect);
            }

            if (expression is ParameterExpression parameter)
            {
                // Built-in names become leaf nodes, and any other name is looked up as a workflow
                // or external property. A bare "owner" means the contract owner only while no
                // workflow property is named owner in any letter case.
                return parameter.Name switch
                {
                    "count" => new CountCondition { Dialect = dialect },
                    "caller" => new CallerCondition { Dialect = dialect },
                    "owner" when workflow.Properties.All(x => (x?.Name?.ToLower() ?? string.Empty) != "owner") =>
                        new OwnerCondition { Dialect = dialect },
                    "contract owner" or "contractowner" => new OwnerCondition { Dialect = dialect },
                    "empty" => new EmptyAddressCondition { Dialect = dialect },
                    "now" => new NowCondition { Dialect = dialect },
                    "randomvalue" or "random value" => new RandomValueCondition { Dialect = dialect },
                    "workflowbalance" or "workflow balance" => new WorkflowBalanceCondition { Dialect = dialect },
                    _ => ToPropertyCondition(parameter.Name, workflow, externalFlows, dialect)
                };
            }

            if (expression is ConditionalExpression conditional)
            {
                // Branches and test are converted independently; brackets and separators are left
                // to IfCondition's enumerator.
                return new IfCondition
                {
                    IfTrue = ToConditions(conditional.IfTrue, workflow, externalFlows, dialect),
                    IfFalse = ToConditions(conditional.IfFalse, workflow, externalFlows, dialect),
                    Test = ToConditions(conditional.Test, workflow, externalFlows, dialect),
                    Dialect = dialect
                };
            }

            if (expression is BinaryExpression binary)
            {
                // Both sides are converted before the operator, so the nested (a + b) in (a + b) *
                // c becomes its own PairCondition that later prints in parentheses.
                var left = ToConditions(binary.Left, workflow, externalFlows, dialect);
                var right = ToConditions(binary.Right, workflow, externalFlows, dialect);
                var operand = GetOperand(expression.NodeType);
                return new PairCondition
                {
                    Left = left,
                    Operand = new OperandCondition { Operand = operand, Dialect = dialect },
                    Right = right,
                    Dialect = dialect
                };
            }

            if (expression is ConstantExpression constant)
            {
                string value;
                // Only bool and string are special-cased; every other constant type is treated as
                // a number.
                var isBoolean = constant.Type == typeof(bool);
                var isTextual = constant.Type == typeof(string);

                if (isBoolean)
                {
                    // The value goes through ToString and back through bool.Parse to become the
                    // BooleanCondition's State.
                    return new BooleanCondition { Dialect = dialect, State = bool.Parse(constant.Value.ToString()) };
                }

                if (isTextual)
                {
                    // Strings are wrapped in double quotes, e.g. abc becomes "abc".
                    value = $"\"{constant.Value}\"";
                }
                else
                {
                    // Numbers are converted through decimal using the invariant culture: an int 42
                    // prints as "42" and a double 0.5 as "0.5". A null value converts to an empty
                    // string, which decimal.Parse rejects with a FormatException.
                    var number = decimal.Parse(Convert.ToString(constant.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    value = number.ToString(CultureInfo.InvariantCulture);
                }


                return new ConstantCondition { Constant = value, Dialect = dialect };
            }

            // Only a parameterless ToString becomes a MethodCallCondition that the dialect can
            // rewrite; ToString calls with arguments fall to the general case below.
            if (expression is MethodCallExpression { Method: { Name: "ToString" } } call &&
                call.Method.GetParameters().Any() == false)
            {
                return new MethodCallCondition
                {
                    MethodName = "ToString",
                    Object = ToConditions(call.Object, workflow, externalFlows, dialect),
                    Dialect = dialect
                };
            }

            if (expression is MethodCallExpression exp)
            {
                // ReflectedType supplies the class prefix, giving names such as Validate.NotEmpty;
                // a method with no reflected type is rejected.
                var reflectedType = exp.Method.ReflectedType;

                if (reflectedType == null)
                {
                    throw new Exception("unknown library method");
                }

                return new UtilityMethodCallCondition
                {
                    MethodName = reflectedType.Name + "." + exp.Method.Name,
                    Parameters = exp.Arguments.Select(x => ToConditions(x, workflow, externalFlows, dialect)).ToList(),
                    Dialect = dialect
                };
            }

            // Any other node kind, such as member access, becomes an EmptyCondition and prints
            // nothing.
            return new EmptyCondition { Dialect = dialect };
        }

        private static ConditionBase ToPropertyCondition
        (
            string name,
            Workflow workflow,
            IList<Workflow> externalFlows,
            IPrinterDialect dialect
        )
        {
            // Keys are built exactly as GetExpressionTree named its parameters. Local properties
            // come first and carry a null workflow, so with FirstOrDefault a local name wins over
            // an identical external one.
            var match = workflow.Properties.Select(p => new
                {
                    Key = p.Name.ToMemberCase(),
                    p,
                    w = (Workflow)null
                }).Concat(
                    from e in externalFlows
                    from p in e.Properties
                    select new
                    {
                        Key = (e.ObjectName + " Flow " + p.Name).ToMemberCase(),
                        p,
                        w = e
                    }
                )
                .FirstOrDefault(x => x.Key == name);

            // A parameter name that matches no property throws ArgumentException.
            if (match == null)
            {
                throw new ArgumentException();
            }

            return new PropertyCondition { Property = match.p, Workflow = match.w, Dialect = dialect };
        }
    }
}
