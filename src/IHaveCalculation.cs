/*
 * Declares a settable Condition string and a read-only TargetType.
 */
using System;

namespace Welrodex.App.Model
{
    public interface IHaveCalculation
    {
        string Condition { get; set; }
        
        Type TargetType { get; }
    }
}
