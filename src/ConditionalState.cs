/*
 * Describes a named pair of target states guarded by a condition; it serves both as an ITarget and
 * as a calculation whose result type is bool.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model;

namespace Welrodex.App.Model
{
    public class ConditionalState : ITarget, IHaveCalculation
    {
		[Required(ErrorMessage = "Name missing for conditional state")]
		public string Name { get; set; }
		[Required(ErrorMessage = "Condition missing for conditional state")]
		public string Condition { get; set; }
		[Required(ErrorMessage = "Required conditional state")]
        public State TrueState { get; set; }
		[Required(ErrorMessage = "Required conditional state")]
        public State FalseState { get; set; }
        
        /// <summary>
        /// Returns TrueState without evaluating Condition, and FalseState is not read here.
        /// </summary>
        public State? GetState()
        {
            return TrueState;
        }

        public Type? TargetType => typeof(bool);
    }
}
