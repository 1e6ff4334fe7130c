/*
 * Adds an extension that reports whether a given ITarget instance is a ConditionalState.
 */
using Welrodex.Model;

namespace Welrodex.App.Model
{
    public static class ITargetExtensions
    {
        public static bool IsConditional(this ITarget target)
        {
            return target is ConditionalState;
        }
    }
}
