namespace Welrodex.App.Model;

/// <summary>
/// One entry in an audit's timeline; Audit derives its current stage from the latest entry whose
/// Stage is set.
/// </summary>
public class AuditHistory
{
    public string AuditId { get; set; }
    public DateTimeOffset Time { get; set; }
    /// <summary>
    /// Null for entries that only carry a comment, report or score, which keeps them out of the
    /// stage lookup.
    /// </summary>
    public AuditStage? Stage { get; set; }
    public string? Comment { get; set; }

    /// <summary>
    /// An URL to a report file (public) hosted somewhere on-chain or to IPFS
    /// </summary>
    public string? Report { get; set; }

    /// <summary>
    /// A GitHub commitId where the audit is reflected
    /// </summary>
    public string? CommitId { get; set; }

    public int? Score { get; set; }
}
