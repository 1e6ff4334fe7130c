using System;
using System.Collections.Generic;

namespace Welrodex.Model
{
    /// <summary>
    /// Metadata of something that can be deployed to a chain; a null DeployedAt means not deployed.
    /// </summary>
    public abstract class AccountMetadata : MetadataBase
    {
        public DateTimeOffset? DeployedAt { get; set; }
        public Blockchain SelectedChain { get; set; }
        public BlockchainKind SelectedBlockchainKind { get; set; }

        public bool IsDeployed => DeployedAt != null;

        /// <summary>
        /// The selected kind once deployed; nothing before that.
        /// </summary>
        public virtual IEnumerable<BlockchainKind> GetDeployedKinds()
        {
            if (IsDeployed)
            {
                yield return SelectedBlockchainKind;
            }
        }
    }
}
