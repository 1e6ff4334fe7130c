/*
 * Metadata for a group of workflows, holding display settings and a paired list of member
 * workflows. Add and Remove keep _workflows and _urls in step, matching URLs case-insensitively,
 * and Add clears any earlier entry for a URL, so adding never duplicates one. Urls is serialized,
 * while Workflows is marked JsonIgnore. GetDeployedKinds reports a blockchain kind only when every
 * member workflow lists it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dahomey.Json.Attributes;
using Welrodex.Model;
using Welrodex.Model.Helpers;
using System.Text.Json.Serialization;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("WorkflowGroupMetadata")]
    public class WorkflowGroupMetadata : AccountMetadata
    {
        [JsonIgnore]
        private List<(WorkflowMetadata metadata, Workflow workflow)> _workflows = new List<(WorkflowMetadata metadata, Workflow workflow)>();
        private List<string> _urls = new List<string>();

        public WorkflowGroupMetadata()
        {
            Pages = new List<Page>();
            Tags = new List<string>();
        }

        public string TextColor { get; set; } = "#000000";
        public string BackgroundColor { get; set; } = "#FFFFFF";
        public string PrimaryColor { get; set; } = "#4c19e7";
        public string SecondaryColor { get; set; } = "#579f58";

        public IList<string> Urls
        {
            get => _urls;
            // The cast means assigning any IList other than a List<string> throws
            // InvalidCastException. The same list instance is kept, and _workflows stays empty
            // until Add is called.
            init => _urls = (List<string>)value;
        }

        [JsonIgnore]
        public IReadOnlyList<(WorkflowMetadata metadata, Workflow workflow)> Workflows
        {
            get => _workflows;
        }

        public ComposerEditStep EditStep { get; set; }

        public string Name { get; set; }

        public string Url
        {
            // Derived from Name through MemberHelper.GetUrl on each read; it is not stored.
            get => MemberHelper.GetUrl(Name);
        }

        public string Description { get; set; }

        public string Logo { get; set; }

        public string User { get; set; }

        public bool IsPublic { get; set; }

        public IList<Page> Pages { get; set; }
        public IList<string> Tags { get; set; }

        public bool? NoChrome { get; set; }

        [JsonIgnore]
        public string TagsList
        {
            // Commas inside a tag are removed so the joined text can be split on commas again:
            // tags " a,b " and "c" give "ab, c".
            get => string.Join(", ", Tags.Select(tag => tag.Trim().Replace(",", "")));
            // Splits on commas, trims each part and drops blank ones: "x, ,y" gives x and y. A
            // null value throws.
            set => Tags = value.Split(",").Select(x => x.Trim()).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
        }

        public void Add(WorkflowMetadata metadata, Workflow workflow)
        {
            // Removing first replaces any earlier entry whose URL matches ignoring case, which
            // keeps the two lists aligned.
            Remove(metadata.Url);
            _workflows.Add((metadata, workflow));
            _urls.Add(metadata.Url);
        }

        public void Remove(string url)
        {
            _workflows.RemoveAll(x => string.Equals(x.metadata.Url, url, StringComparison.InvariantCultureIgnoreCase));
            _urls.RemoveAll(x => string.Equals(x, url, StringComparison.InvariantCultureIgnoreCase));
        }

        public override IEnumerable<BlockchainKind> GetDeployedKinds()
        {
            // With no workflows All returns true, so an empty group reports both kinds.
            if (_workflows.All(x => x.metadata.GetDeployedKinds().Contains(BlockchainKind.Evm)))
            {
                yield return BlockchainKind.Evm;
            }

            if (_workflows.All(x => x.metadata.GetDeployedKinds().Contains(BlockchainKind.SubstrateContracts)))
            {
                yield return BlockchainKind.SubstrateContracts;
            }
        }
    }
}
