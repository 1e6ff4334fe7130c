using System.ComponentModel.DataAnnotations;
using System.Numerics;

namespace Welrodex.App.Model
{
	/// <summary>
	/// Workflow profile model
	/// </summary>
    public class WorkflowProfile
    {
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Gets or sets the url
        /// </summary>
        public string? Url { get; set; }

        /// <summary>
        /// Gets or sets the wallet
        /// </summary>
        public string? Wallet { get; set; }

        /// <summary>
        /// Gets or sets the image
        /// </summary>
        public string? Image { get; set; }
    }
}
