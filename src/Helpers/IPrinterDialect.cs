/*
 * Declares four fixed strings and four translations into text: a condition with its target
 * Property, a method call on an object, a method name, and a printout formatted as an address.
 */
namespace Welrodex.App.Model.Helpers
{
    public interface IPrinterDialect
    {
        string ScopedIntent { get; }
        string AssertionMethod { get; }
        string EmptyAddress { get; }
        string LineEnding { get; }

        string Translate(ConditionBase condition, Property target);

        string TranslateMethodCall(string objectLiteral, string methodCall);

        string FormatAddress(string printout);

        string TranslateMethodName(string methodName);
    }
}
