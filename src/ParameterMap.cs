using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model;

namespace Welrodex.App.Model
{
    /// <summary>
    /// Parameter map model
    /// </summary>
    public class ParameterMap
    {
        /// <summary>
        /// Gets or sets the external parameter
        /// </summary>
        public Property ExternalParameter { get; set; }
        
        /// <summary>
        /// Gets or sets the source property
        /// </summary>
        [Required(ErrorMessage = "Parameter for external call missing")]
        public Property Property { get; set; }

        /// <summary>
        /// Gets or sets the url of the workflow that owns the source property
        /// </summary>
        public string? WorkflowUrl { get; set; }
    }
}
