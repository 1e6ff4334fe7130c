using Welrodex.App.Model;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    /// <summary>
    /// Transition map model
    /// </summary>
    public class TransitionMap
    {
        /// <summary>
        /// Starts with an empty parameter list so mappings can be added without a null check.
        /// </summary>
        public TransitionMap()
        {
            Parameters = new List<ParameterMap>();   
        }
        
        /// <summary>
        /// Gets or sets the external workflow
        /// </summary>
        [Required]
        public Workflow ExternalWorkflow { get; set; }
        
        /// <summary>
        /// Gets or sets the external transition
        /// </summary>
        [Required]
        public Transition ExternalTransition { get; set; }
        
        /// <summary>
        /// Gets or sets the selected chain
        /// </summary>
        public Blockchain? SelectedChain { get; set; }
        
        /// <summary>
        /// Gets or sets the selected kind
        /// </summary>
        public BlockchainKind SelectedBlockchainKind { get; set; }
        
        /// <summary>
        /// Gets or sets the selected target address
        /// </summary>
        public string? Address { get; set; }
        
        /// <summary>
        /// Gets or sets the parameters
        /// </summary>
        public IList<ParameterMap> Parameters { get; set; }
        
        /// <summary>
        /// Gets or sets whether rpc triggered by transition can be executed only if condition validates on source flow
        /// </summary>
        public PropertyCalculation? Condition { get; set; }
    }
}
