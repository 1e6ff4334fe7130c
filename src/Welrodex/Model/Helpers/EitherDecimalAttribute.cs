/*
 * Class-level validation that reads the two named properties of the validated object by reflection
 * at validation time and fails only when both hold a value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Welrodex.Model.Helpers
{
    /// <summary>
    /// Class-level rule: at most one of the two named decimal properties may hold a value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EitherDecimalAttribute : ValidationAttribute
    {
        private readonly string _first;
        private readonly string _second;

        public EitherDecimalAttribute(string first, string second)
        {
            _first = first;
            _second = second;
        }

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // A null object, or a name with no matching public property, reads as null and passes,
            // as does a single set value.
            var type = value?.GetType();
            var first = type?.GetProperty(_first)?.GetValue(value);
            var second = type?.GetProperty(_second)?.GetValue(value);
            if (first != null && second != null)
            {
                // Both names go in the member list so that each field can show the error.
                return new ValidationResult($"Either {_first} or {_second} can be set, not both", new[] { _first, _second });
            }

            return ValidationResult.Success;
        }
    }
}
