using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model.Validators
{
    /// <summary>
    /// A name becomes a contract identifier and a condition parameter in its member-cased form, so
    /// that form may not be a Solidity keyword or a name the condition parser declares itself.
    /// </summary>
    public class ReservedKeywordValidatorAttribute : ValidationAttribute
    {
        private static readonly HashSet<string> ReservedKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "address", "bool", "string", "bytes", "mapping", "function", "contract", "interface", "library",
            "modifier", "event", "emit", "return", "returns", "if", "else", "for", "while", "do", "break",
            "continue", "new", "delete", "public", "private", "internal", "external", "pure", "view", "payable",
            "memory", "storage", "calldata", "struct", "enum", "true", "false", "this", "super", "msg", "block", "tx",
            // Declared by ConditionHelper ahead of the properties.
            "contractowner", "workflowbalance", "caller", "count", "randomvalue", "empty", "now"
        };

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            var memberName = (value as string).ToMemberCase();
            if (!string.IsNullOrEmpty(memberName) && ReservedKeywords.Contains(memberName))
            {
                return new ValidationResult($"'{value}' is a reserved word", validationContext.MemberName == null ? null : new[] { validationContext.MemberName });
            }

            return ValidationResult.Success;
        }
    }
}
