/*
 * Supplies a plain-English IPrinterDialect. A condition becomes its Text, addresses and method
 * names pass through unchanged, and a method call prints as the object literal with .ToString()
 * appended.
 */
using Welrodex.App.Model.Helpers;

namespace Welrodex.App.Model;

public class EnglishDialect : IPrinterDialect
{
    public string ScopedIntent => string.Empty;
    public string AssertionMethod => "require";
    public string EmptyAddress => "empty";
    public string LineEnding => string.Empty;

    public string Translate(ConditionBase? condition, Property target)
    {
        return condition?.Text ?? string.Empty;
    }

    public string TranslateMethodCall(string objectLiteral, string methodCall)
    {
        return objectLiteral + ".ToString()";
    }

    public string FormatAddress(string printout)
    {
        return printout;
    }

    public string TranslateMethodName(string methodName)
    {
        return methodName;
    }
}
