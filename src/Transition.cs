using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model.Validators;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    /// <summary>
    /// A step from FromState to ToState that carries its own inputs, payments, calculations, remote
    /// calls, validations and events.
    /// </summary>
    public class Transition
    {
        /// <summary>
        /// The transition identifier within a flow.
        /// 
        /// This identifier is stable after initial creation and does not change
        /// in response to user interaction.
        /// </summary>
        public Guid Identifier { get; } = Guid.NewGuid();

        [Required]
        [StringLength(30)]
        [ReservedKeywordValidator]
        public string Name { get; set; }
        public string Description { get; set; }
        public State FromState { get; set; }
        public ITarget ToState { get; set; }
        /// <summary>
        /// Gets or sets the access right.
        /// </summary>
        /// <value>The access right.</value>
        public AccessRight AccessRight { get; set; } = new OpenAccessRight();
        public IList<Property> Properties { get; set; } = new List<Property>();
        public IList<Payment> Payment { get; set; } = new List<Payment>();
        public IList<PropertyCalculation> Calculations { get; set; } = new List<PropertyCalculation>();
        public IList<TransitionMap> Rpc { get; set; } = new List<TransitionMap>();
        public IList<PropertyCalculation> Validations { get; set; } = new List<PropertyCalculation>();
        public IList<TransitionEvent> Events { get; set; } = new List<TransitionEvent>();

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        public bool IsValid()
        {
            // Only a target state is checked here. The other members are left to the data
            // annotations.
            return ToState != null;
        }

        public bool IsOffChainTransition()
        {
            // The transition counts as off-chain only when the state does not change and nothing
            // is stored, computed, called, validated or emitted. It may carry payments only if
            // every one of them is an approve-allowance. An empty Payment list passes the All
            // check.
            return ToState == FromState
                   && !Properties.Any()
                   && Payment.All(x => x.FundsOrigin == PaymentFundsOrigin.ApproveAllowance)
                   && !Calculations.Any()
                   && !Rpc.Any()
                   && !Validations.Any()
                   && !Events.Any();
        }

        public bool IsPrivateMint(Workflow workflow)
        {
            // A private mint has no source state and no inputs, and only an internal access right
            // may run it. The workflow argument is not read.
            return FromState == null
                   && !Properties.Any()
                   && AccessRight is InternalAccessRight;
        }
    }
}
