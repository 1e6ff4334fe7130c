using Dahomey.Json.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    /// <summary>
    /// Information about a workflow in the gallery.
    /// </summary>
    [JsonDiscriminator("WorkflowMetadata")]
    public class WorkflowMetadata : ContractMetadata
    {
        /// <summary>
        /// Constructor for deserialization
        /// </summary>
        public WorkflowMetadata()
        {
            // Starts non-null so TagsList can be read before any tags are set.
            Tags = new List<string>();
        }

        /// <summary>
        /// Only entries both public and deployed go to the gallery listing; everything else lands
        /// in testnet.
        /// </summary>
        [JsonIgnore]
        public string PartitionKey => IsPublic && IsDeployed ? "gallery" : "testnet";

        /// <summary>
        /// Json representation of the "Workflow" object model
        /// </summary>
        public string Spec { get; set; }
        /// <summary>
        /// Name of the project
        /// </summary>
        public string Project { get; set; }
        /// <summary>
        /// The URL of the workflow, built from the project name
        /// </summary>
        public override string Url => MemberHelper.GetUrl(Project);
        /// <summary>
        /// Address of the account that owns this workflow, if any
        /// </summary>
        public string Owner { get; set; }
        /// <summary>
        /// Url link to an image of your project
        /// </summary>
        public string Image { get; set; }
        /// <summary>
        /// What your project brings to the table, and general purpose
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Layout of the flow chart display
        /// </summary>
        public FlowLayout Layout { get; set; }
        /// <summary>
        /// Whether this workflow is in build, test or deploy step
        /// </summary>
        public WorkflowEditStep EditStep { get; set; }

        /// <summary>
        /// List of tags used for searching
        /// </summary>
        public IList<string> Tags { get; set; }
        /// <summary>
        /// If this workflow can be claimed
        /// </summary>
        public bool IsClaimable { get; set; }
        /// <summary>
        /// If this workflow requires a licensing fee, how much
        /// </summary>
        public decimal? LicenseCost { get; set; }

        /// <summary>
        /// If this Workflow has been audited by a third party
        /// </summary>
        [JsonIgnore]
        public bool IsAudited => !string.IsNullOrWhiteSpace(AuditReport);
        /// <summary>
        /// Link to report that shows this contracts audit
        /// </summary>
        public string AuditReport { get; set; }
        /// <summary>
        /// What part of this workflow has been audited
        /// </summary>
        public string AuditedSpec { get; set; }
        /// <summary>
        /// For changing the styling on the run page for a model.
        /// </summary>
        public string Css { get; set; }

        /// <summary>
        /// For changing the logo image on the run page for a model.
        /// </summary>
        public string Logo { get; set; }

        [JsonIgnore]
        public string TagsList
        {
            // Commas are stripped from each tag so that splitting this string again yields the
            // same tags.
            get => string.Join(", ", Tags.Select(tag => tag.Trim().Replace(",", "")));
            // Splits on commas and drops blank entries, so "a, ,b," gives ["a","b"]; a null value
            // throws.
            set => Tags = value.Split(",").Select(x => x.Trim()).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
        }


        /// <summary>
        /// A new instance is built on every read, so changes to it are not kept.
        /// </summary>
        [JsonIgnore]
        public WorkflowFeatures Features => new WorkflowFeatures(this);

        /// <summary>
        /// The user this workflow was claimed from
        /// </summary>
        public string ClaimedFromUser { get; set; }

        /// <summary>
        /// Called right before saving, to wire these together
        /// </summary>
        /// <param name="workflow"></param>
        public void SyncToWorkflow(ref Workflow workflow)
        {
            workflow.ProjectName = Project;
            workflow.ObjectName = Object;
            workflow.OwnerAddress = Owner;
            workflow.Symbol = Symbol;
            // Spec is re-serialized after the fields are pushed so the stored JSON carries the
            // metadata's values.
            Spec = new WorkflowSerializer().Serialize(workflow);
        }

        /// <summary>
        /// Called right after loading, to wire these together
        /// </summary>
        /// <param name="workflow"></param>
        public void SyncFromWorkflow(ref Workflow workflow)
        {
            Project = workflow.ProjectName;
            Object = workflow.ObjectName;
            Owner = workflow.OwnerAddress;
            Symbol = workflow.Symbol;
            // Re-serializing keeps Spec matching the workflow just read, even if the loaded text
            // differed.
            Spec = new WorkflowSerializer().Serialize(workflow);
        }

        /// <summary>
        /// To clone to a new workflow from a spec, reset to the build step
        /// </summary>
        /// <param name="resultSpec"></param>
        /// <returns></returns>
        public Workflow NewFromSpec(string resultSpec)
        {
            var serializer = new WorkflowSerializer();
            var copy = serializer.Deserialize(resultSpec, Features);
            // Id must be at least 8 characters or Substring throws; the suffix keeps the fork's
            // project name apart from the source, e.g. "Escrow" becomes "Escrow 1a2b3c4d".
            copy.ProjectName += " " + Id.Substring(0, 8);
            // These resets apply to this metadata, not the copy, so the fork starts as a local
            // draft whatever the source was deployed to.
            EditStep = WorkflowEditStep.Build;
            SelectedChain = Blockchain.HardHatLocal;
            SelectedBlockchainKind = BlockchainKind.Unknown;
            // Runs after the rename so Project, Object, Owner, Symbol and Spec all take the
            // suffixed copy's values.
            SyncFromWorkflow(ref copy);
            return copy;
        }

        /// <summary>
        /// To update the object name and spec from a changed spec
        /// </summary>
        /// <param name="resultSpec"></param>
        /// <returns></returns>
        public Workflow UpdateFromSpec(string resultSpec)
        {
            var serializer = new WorkflowSerializer();
            // Unlike NewFromSpec, the raw text is kept as Spec and only the object name is copied
            // across.
            var workflow = serializer.Deserialize(resultSpec, Features);
            Object = workflow.ObjectName;
            Spec = resultSpec;
            return workflow;
        }
    }
}
