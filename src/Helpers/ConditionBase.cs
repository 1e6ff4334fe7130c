/*
 * Models a parsed condition as a tree of printable nodes and renders it as text. Leaf nodes yield
 * only themselves when enumerated and print a fixed word, a constant or a dialect translation.
 * Composite nodes (pairs, conditionals, utility calls) instead yield bracket tokens and their
 * children in output order. The base Print walks that enumeration, prints each yielded node and
 * joins the pieces with single spaces, so the layout comes entirely from what each enumerator
 * yields. IsRoot, which ConditionHelper.ToConditions sets on the top node it returns, decides
 * whether a pair or conditional wraps itself in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model.Helpers
{
    /// <summary>
    /// Stands for a missing or unsupported expression and prints as an empty string, so a tree made
    /// only of this node prints nothing.
    /// </summary>
    public class EmptyCondition : ConditionBase
    {
        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => string.Empty;
    }

    public static class PrinterDialectExtensions
    {
        /// <summary>
        /// With no dialect, the node's own Text is the output, e.g. a CallerCondition prints
        /// "caller", and a null condition then gives null. With a dialect, the dialect alone
        /// decides the text.
        /// </summary>
        public static string TranslateOrDefault(this IPrinterDialect dialect, ConditionBase condition, Property target) => dialect == null ? condition?.Text : dialect.Translate(condition, target);
    }
    
    public abstract class ConditionBase : IEnumerable<ConditionBase>
    {
        /// <summary>
        /// Dialect stored on the node when it is built. Of the shown nodes, only
        /// UtilityMethodCallCondition reads it, to translate its method name while enumerating; the
        /// others use the dialect passed to Print.
        /// </summary>
        public IPrinterDialect Dialect { get; set; }
        
        /// <summary>
        /// When false, pairs and conditionals print inside parentheses;
        /// ConditionHelper.ToConditions sets it on the top node it returns so the outermost
        /// expression has no extra brackets.
        /// </summary>
        public bool IsRoot { get; set; }
        
        /// <summary>
        /// Untranslated text of the node; leaf types override it, and TranslateOrDefault falls back
        /// to it when no dialect is given.
        /// </summary>
        public virtual string Text => string.Empty;
        
        /// <summary>
        /// By default a node yields itself once. Composite nodes override this to yield brackets
        /// and children in print order. A subclass that keeps yielding itself must also override
        /// Print, or the base Print would call itself on the same node without end.
        /// </summary>
        public virtual IEnumerator<ConditionBase> GetEnumerator()
        {
            yield return this;
        }
        

        /// <summary>
        /// Each enumerated item is enumerated once more and the results concatenated. A leaf
        /// expands to itself, while a child that a composite yielded whole, such as an
        /// IfCondition's Test, is opened one further level.
        /// </summary>
        public IList<ConditionBase> ToListRecursive() => this.SelectMany(x => x).ToList();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Prints every yielded piece with the same arguments, joins them with single spaces and
        /// trims the ends. Example: a non-root pair a + b yields "(", a, "+", b, ")" and prints "(
        /// a + b )".
        /// </summary>
        public virtual string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => string.Join(' ', this.Select(x => x.Print(strategy, dialect, externalWorkflows, parameters, target))).Trim();
    }

    public class OwnerCondition : ConditionBase
    {
        public override string Text => "contract owner";

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect.TranslateOrDefault(this, target);
    }
    
    public class CountCondition : ConditionBase
    {
        public override string Text => "count";

        /// <summary>
        /// Ignores the dialect: count always prints as the word "count".
        /// </summary>
        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => Text;
    }
    
    public class CallerCondition : ConditionBase
    {
        public override string Text => "caller";

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect.TranslateOrDefault(this, target);
    }
    
    public class WorkflowBalanceCondition : ConditionBase
    {
        public override string Text => "workflow balance";

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect.TranslateOrDefault(this, target);
    }
    
    public class EmptyAddressCondition : ConditionBase
    {
        public override string Text => "empty";

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect.TranslateOrDefault(this, target);
    }
    
    public class NowCondition : ConditionBase
    {
        public override string Text => "now";

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect.TranslateOrDefault(this, target);
    }
    
    public class RandomValueCondition : ConditionBase
    {
        public override string Text => "random value";

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect.TranslateOrDefault(this, target);
    }

    public class PropertyCondition : ConditionBase
    {
        public Property Property { get; set; }
        
        /// <summary>
        /// Workflow that owns Property when it comes from an external flow; ConditionHelper leaves
        /// it null for a property of the current workflow.
        /// </summary>
        public Workflow Workflow { get; set; }

        /// <summary>
        /// Raw rendering with no dialect, flows, parameters or target; Print instead forwards every
        /// argument it receives.
        /// </summary>
        public override string Text => Property.Print(Workflow, ConditionPrintStrategy.Raw, null, null, null, null);

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => Property.Print(Workflow, strategy, dialect, externalWorkflows, parameters, target);
    }

    public class ConstantCondition : ConditionBase
    {
        /// <summary>
        /// Holds already formatted text as built by ConditionHelper.ToConditions, e.g. a string
        /// constant wrapped in double quotes or an invariant-culture number such as 1.5.
        /// </summary>
        public virtual string Constant { get; set; }

        public override string Text => Constant ?? string.Empty;

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property property) => Text;
    }
    
    public class BooleanCondition : ConstantCondition
    {
        public bool? State { get; set; }
        
        /// <summary>
        /// Constant is a view over State. Reading gives "True", "False" or null. Writing uses
        /// bool.Parse, which accepts either letter case but throws FormatException for other text
        /// such as "1".
        /// </summary>
        public override string Constant
        {
            get => State?.ToString();
            set => State = value == null ? null : bool.Parse(value);
        }

        /// <summary>
        /// The dialect gets the first say. If there is none, or it returns null, the output is
        /// "True" or "False", or empty when State is null.
        /// </summary>
        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property property) => dialect?.Translate(this, property) ?? Text;
    }

    public class OperandCondition : ConditionBase
    {
        /// <summary>
        /// Operator symbol chosen by ConditionHelper.GetOperand, printed verbatim with no dialect
        /// translation.
        /// </summary>
        public string Operand { get; set; }

        public override string Text => Operand ?? string.Empty;

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property property) => Text;
    }

    public class BracketCondition : ConditionBase
    {
        /// <summary>
        /// Literal punctuation such as "(", "?" or ", " that the composite enumerators create on
        /// the fly; printed verbatim.
        /// </summary>
        public string Bracket { get; set; }

        public override string Text => Bracket ?? string.Empty;

        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => Text;
    }

    public class MethodCallCondition : ConditionBase
    {
        /// <summary>
        /// Target of the call; it is printed first and handed as text to the dialect.
        /// </summary>
        public ConditionBase Object { get; set; }
        
        public string MethodName { get; set; }
        
        /// <summary>
        /// The dialect's result is used unless it is null. In that case the object is printed a
        /// second time to build the fallback text.
        /// </summary>
        public override string Print(
            ConditionPrintStrategy strategy, 
            IPrinterDialect dialect, 
            IList<Workflow> externalWorkflows, 
            IList<Property> parameters, 
            Property target) => dialect?.TranslateMethodCall(Object.Print(strategy, dialect, externalWorkflows, parameters, target), MethodName) ?? Object.Print(strategy, dialect, externalWorkflows, parameters, target) + "." + MethodName + "()";

        public override IEnumerator<ConditionBase> GetEnumerator()
        {
            // The call is yielded whole so the dialect can translate it; without one it is
            // spelled out as the object followed by ".Name()", with no space between them.
            yield return this;
        }
    }

    public class UtilityMethodCallCondition : ConditionBase
    {
        public string MethodName { get; set; }

        /// <summary>
        /// Yields the call token by token so the base Print spaces them: Validate.NotEmpty with one
        /// parameter x prints as "Validate.NotEmpty( x )". Parameters are yielded whole and print
        /// through their own Print.
        /// </summary>
        public override IEnumerator<ConditionBase> GetEnumerator()
        {
            var methodName = MethodName;
            if (Dialect != null)
            {
                // The name is translated through the node's own Dialect property, not through the
                // dialect later passed to Print.
                methodName = Dialect.TranslateMethodName(MethodName);
            }
            yield return new BracketCondition
            {
                Bracket = methodName + "("
            };

            for (var index = 0; index < Parameters.Count; index++)
            {
                if (index > 0)
                {
                    // Separator between arguments. With the space joining, two arguments a and b
                    // print as "a ,  b".
                    yield return new BracketCondition
                    {
                        Bracket = ", "
                    };
                }

                yield return Parameters[index];
            }

            yield return new BracketCondition
            {
                Bracket = ")"
            };
        }

        /// <summary>
        /// Starts empty; with no parameters the call prints as "Name( )".
        /// </summary>
        public IList<ConditionBase> Parameters { get; set; } = new List<ConditionBase>();
    }

    public class IfCondition : ConditionBase
    {
        public ConditionBase IfTrue { get; set; }

        public ConditionBase IfFalse { get; set; }

        public ConditionBase Test { get; set; }

        public override IEnumerator<ConditionBase> GetEnumerator()
        {
            // A non-root conditional is parenthesized so nesting keeps its grouping, e.g. "( t ? a
            // : b )"; the root prints as "t ? a : b".
            if (IsRoot == false)
            {
                yield return new BracketCondition
                {
                    Bracket = "("
                };
            }

            yield return Test;

            yield return new BracketCondition
            {
                Bracket = "?"
            };

            yield return IfTrue;

            yield return new BracketCondition
            {
                Bracket = ":"
            };

            yield return IfFalse;

            if (IsRoot == false)
            {
                yield return new BracketCondition
                {
                    Bracket = ")"
                };
            }
        }
    }

    public class PairCondition : ConditionBase
    {
        public ConditionBase Left { get; set; }

        public ConditionBase Right { get; set; }

        public ConditionBase Operand { get; set; }

        public override IEnumerator<ConditionBase> GetEnumerator()
        {
            if (IsRoot == false)
            {
                yield return new BracketCondition
                {
                    Bracket = "("
                };
            }

            // Concat enumerates Left and Right, so their own brackets and tokens are spliced in,
            // while the operator node yields itself. Example: (a + b) * c gives a root pair that
            // prints "( a + b ) * c".
            foreach (var item in Left.Concat(Operand).Concat(Right))
            {
                yield return item;
            }

            if (IsRoot == false)
            {
                yield return new BracketCondition
                {
                    Bracket = ")"
                };
            }
        }
    }
}
