namespace Welrodex.App.Model;

/// <summary>
/// Input for requesting an audit of a workflow by a chosen auditor, with optional add-ons and a URL
/// to return to afterwards.
/// </summary>
public class AuditRequest
{
    /// <summary>
    /// The <see cref="Auditor"/> that will process the request
    /// </summary>
    public string AuditorId { get; set; }

    /// <summary>
    /// The <see cref="Workflow"/> to be audited
    /// </summary>
    public string WorkflowId { get; set; }

    public IList<AuditItem> AddOns { get; set; } = new List<AuditItem>();

    public string ReturnUrl { get; set; }
}
