/*
 * Bundles auditors, audits paired with their auditors, and the standard pricing scope.
 */
namespace Welrodex.App.Model;

public class AuditOptions
{
    public IList<Auditor> Auditors { get; set; } = new List<Auditor>();
    public IList<AuditAndAuditor> Audits { get; set; } = new List<AuditAndAuditor>();
    public IList<AuditItem> StandardPricingScope { get; set; } = new List<AuditItem>();
}
