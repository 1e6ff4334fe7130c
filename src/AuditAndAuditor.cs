/*
 * Pairs one Audit with one Auditor in a single object.
 */
namespace Welrodex.App.Model;

public class AuditAndAuditor
{
    public Audit Audit { get; set; }
    public Auditor Auditor { get; set; }
}
