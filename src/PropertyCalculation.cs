using System;
using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model;

namespace Welrodex.App.Model
{
    /// <summary>
    /// Calculation model
    /// </summary>
    public class PropertyCalculation : IHaveCalculation
    {
        public PropertyCalculation()
        {
            
        }
        
        /// <summary>
        /// Gets or sets the property
        /// </summary>
        [Required(ErrorMessage = "Missing property for calculation")]
        public Property Property { get; set; }

        /// <summary>
        /// Gets or sets the condition
        /// </summary>
        [Required(ErrorMessage = "Condition missing for calculation")]
        public  string Condition { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        [Required(ErrorMessage = "Description missing for validation")]
        public string Description
        {
            // Falls back to a dash when no property is chosen, so the value is never null.
            get
            {
                if (Property != null)
                {
                    return Property.Name;
                }

                return "-";
            }
        }

        /// <summary>
        /// The condition must evaluate to the .NET type matching the property's type; null without
        /// a property.
        /// </summary>
        public Type? TargetType => Property?.Type.ToNetType();
    }
}
