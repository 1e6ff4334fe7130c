/*
 * Lists three condition print strategies; Raw is the default zero value.
 */
namespace Welrodex.App.Model.Helpers
{
    public enum ConditionPrintStrategy
    {
        Raw, Optimized, Compiler
    }
}
