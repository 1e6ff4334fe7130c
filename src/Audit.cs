using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model;

/// <summary>
/// The digital certificate that attests to the audit work that took place.
/// </summary>
public class Audit : MetadataBase
{
    /// <summary>
    /// The auditor handling the audit request
    /// </summary>
    public string AuditorId { get; set; }
    
    /// <summary>
    /// The user requesting the audit
    /// </summary>
    public string UserId { get; set; }
    
    /// <summary>
    /// The workflow that the auditing is performed / attested to
    /// </summary>
    public string WorkflowId { get; set; }
    
    /// <summary>
    /// The commit connected to the state the audit was requested for
    /// </summary>
    public string CommitId { get; set; }
    
    /// <summary>
    /// A link to the spec being audited
    /// </summary>
    public string Spec { get; set; }
    
    /// <summary>
    /// The status of the audit
    /// </summary>
    [JsonIgnore]
    public AuditStage Stage => History.Where(x => x.Stage != null).MaxBy(x => x.Time)?.Stage ?? default;

    /// <summary>
    /// A friendly string for the current audit status, for display purposes
    /// </summary>
    [JsonIgnore]
    public string Status => Stage.GetEnumDescription();

    /// <summary>
    /// Flags if the audit has been started (after the delay)
    /// </summary>
    public bool IsStarted => History.Any(h => h.Stage == AuditStage.InQueue);

    /// <summary>
    /// Flags if the audit has been paid for
    /// </summary>
    [JsonIgnore]
    public bool IsPaid => History.Any(x => x.Stage == AuditStage.InQueue);

    /// <summary>
    /// Virtual so that derived types can provide a different scope from the stored Scope list.
    /// </summary>
    public virtual IList<AuditItem> GetScope()
    {
        return Scope;
    }
    
    /// <summary>
    /// A timestamp of the audit being performed ie when the auditor accepted the job and picked it for review
    /// </summary>
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>
    /// The scope of the audit
    /// </summary>
    public IList<AuditItem> Scope { get; set; } = new List<AuditItem>();
    
    /// <summary>
    /// The blockchain id the workflow is deployed to
    /// </summary>
    public Blockchain ChainId { get; set; }
    
    /// <summary>
    /// The blockchain address of the deployed smart contract within <see cref="WorkflowId"/>
    /// </summary>
    public string Address { get; set; }
    
    /// <summary>
    /// The currency amount paid for this audit
    /// </summary>
    public decimal Total { get; set; }
    
    /// <summary>
    /// Stage, IsStarted and IsPaid are all derived from this list, so stage changes should be
    /// appended here rather than stored anywhere else.
    /// </summary>
    public IList<AuditHistory> History { get; set; } = new List<AuditHistory>();

    /// <summary>
    /// The hash of the defining characterstics of the audit (the models and the scope)
    /// </summary>
    public string Hash { get; set; }
    
    /// <summary>
    /// The id of the QR code URL connection session
    /// </summary>
    public string SessionId { get; set; }

    /// <summary>
    /// Hex MD5 digest over only the defining fields, so history, stage, report and score can change
    /// without altering what was signed.
    /// </summary>
    public string GetHashForSignature()
    {
        // Adding, removing or renaming a member here changes the JSON and therefore every hash,
        // which breaks comparison with stored Hash values.
        var signObject = new
        {
            AuditorId,
            UserId,
            WorkflowId,
            CommitId,
            Spec,
            ChainId,
            Address,
            Scope,
            Total
        };

        // Scope items are serialized in full, so a change to any item's quantity, cost or flags
        // changes the hash.
        var json = System.Text.Json.JsonSerializer.Serialize(signObject);

        //INFO: We can use MD5 since we don't need a cryptographically strong hash
        using var md5 = MD5.Create();
        // ASCII encoding turns non-ASCII characters into '?', so strings that differ only in those
        // characters produce the same hash.
        byte[] data = md5.ComputeHash(Encoding.ASCII.GetBytes(json));
        return Convert.ToHexString(data);
    }

    /// <summary>
    /// An URL to a report (ie IPFS URL, GitHub URL etc) of the actual audit work that was performed
    /// </summary>
    public string? Report { get; set; }
    
    /// <summary>
    /// The SVG icon of this audit that can't be faked and is unique. 
    /// OBS: only stored on IPFS, downloaded for display purposes.
    /// </summary>
    public string? Badge { get; set; }
    
    /// <summary>
    /// A proof that the audit actually happened.
    /// It is a link to the workflow in the Welrodex Audit app
    /// </summary>
    public string? AuditWorkflowUrl { get; set; }

    /// <summary>
    /// The coding score from 1-5 which is an average from all the reviews done.
    /// </summary>
    public int? Score { get; set; }
    
    /// <summary>
    /// A small review left by the auditor
    /// </summary>
    public string? Review { get; set; }
}
