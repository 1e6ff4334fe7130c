/*
 * Account record of one workflow deployment: which workflow, its spec and ABI text, and an
 * optional creation time.
 */
using System;
using Dahomey.Json.Attributes;
using Welrodex.Model;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("WorkflowDeployment")]
    public class WorkflowDeployment: AccountMetadata
    {
        public string WorkflowId { get; set; }
        public string Spec { get; set; }
        public string Abi { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }
}
