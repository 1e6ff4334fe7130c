/*
 * Tests how audits track their stage and hash, how audit items are priced and included, and how
 * auditors report time and keep a score.
 */
using Welrodex.App.Model;
using Welrodex.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for audits.
/// </summary>
public class AuditTests
{
    /// <summary>
    /// A fixed start keeps history times independent of the clock.
    /// </summary>
    private static readonly DateTimeOffset Start = new(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);

    [Fact]
    public void Audit_TakesItsStageFromTheLatestHistoryAndHashesOnlyItsDefiningFields()
    {
        var audit = new Audit { AuditorId = "a1", WorkflowId = "w1", ChainId = Blockchain.Zilliqa, Scope = { new AuditItem { Name = "Review", Cost = 100 } } };
        // With no history an audit is a draft that is neither started nor paid.
        Assert.Equal((AuditStage.Draft, "Draft", false, false), (audit.Stage, audit.Status, audit.IsStarted, audit.IsPaid));
        var hash = audit.GetHashForSignature();

        // These entries are added out of time order, and the newest has no stage. InProgress
        // therefore comes from the latest dated entry that carries a stage, not from the last one
        // added.
        audit.History.Add(new AuditHistory { Time = Start.AddDays(2), Stage = AuditStage.InProgress });
        audit.History.Add(new AuditHistory { Time = Start.AddDays(1), Stage = AuditStage.InQueue });
        audit.History.Add(new AuditHistory { Time = Start.AddDays(3), Comment = "looking" });
        audit.Report = "ipfs://report";

        Assert.Equal((AuditStage.InProgress, "In progress", true, true), (audit.Stage, audit.Status, audit.IsStarted, audit.IsPaid));
        Assert.Matches("^[0-9A-F]{32}$", hash);
        // Changes to history and report leave the hash alone, while a change to a scope item's
        // quantity alters it.
        Assert.Equal(hash, audit.GetHashForSignature());
        audit.Scope[0].Quantity = 2;
        Assert.NotEqual(hash, audit.GetHashForSignature());
    }

    [Fact]
    public void GetCost_PricesFixedLocPercentageAndStandardPercentageItems()
    {
        var code = new AuditItem { Name = "Code", Cost = 200, IsLoc = true, Quantity = 3 };
        var tests = new AuditItem { Name = "Tests", Cost = 400, IsLoc = true };
        var standard = new AuditItem { Name = "Standard", LocPercentage = 10, IsStandard = true };
        var extra = new AuditItem { Name = "Extra", Percentage = 50, Quantity = 2 };
        var free = new AuditItem { Name = "Free" };
        var scope = new List<AuditItem> { code, tests, standard, extra, free };

        // A LOC item multiplies its cost by its quantity, 200 × 3 = 600; a second argument of 0
        // gives 0.
        Assert.Equal(600, code.GetCost(scope));
        Assert.Equal(0, code.GetCost(scope, 0));
        Assert.Equal(100, standard.GetCost(scope));
        Assert.Equal(100, extra.GetCost(scope));
        Assert.Equal(0, free.GetCost(scope));
        // A percentage on a standard item is not priced and throws.
        Assert.Throws<NotImplementedException>(() => new AuditItem { Name = "Bad", Percentage = 5, IsStandard = true }.GetCost(scope));
    }

    [Fact]
    public void IsIncluded_KeepsMandatoryItemsAndFollowsQuantityForOthers()
    {
        var mandatory = new AuditItem { IsMandatory = true, Quantity = 0 };
        var optional = new AuditItem { Quantity = 3 };

        // A mandatory item ignores being excluded and keeps its quantity of 0, and including an
        // optional item keeps its quantity of 3.
        mandatory.IsIncluded = false;
        optional.IsIncluded = true;
        Assert.Equal((true, 0, 3), (mandatory.IsIncluded, mandatory.Quantity, optional.Quantity));
        optional.IsIncluded = false;
        Assert.Equal((false, 0), (optional.IsIncluded, optional.Quantity));
        // Including again an item whose quantity was zeroed sets its quantity to 1.
        optional.IsIncluded = true;
        Assert.Equal(1, optional.Quantity);
    }

    [Fact]
    public void Auditor_RoundsWorkingDaysAndKeepsARunningScore()
    {
        // 20 queue hours and 44 work hours give 8; 20 and 16 give 4.
        Assert.Equal(8, new Auditor { QueueHours = 20, DurationHours = 44 }.GetTime());
        Assert.Equal(4, new Auditor { QueueHours = 20, DurationHours = 16 }.GetTime());

        var auditor = new Auditor { Score = 4, ScoreCount = 3 };
        // The score is a running mean, (4 × 3 + 5) / 4 = 4.25, and the count rises to 4.
        auditor.AddNewScore(5);
        Assert.Equal((4.25m, 4), (auditor.Score, auditor.ScoreCount));
        auditor.ScoreCount = null;
        // Without a count the new score replaces the old one and the count starts at 1.
        auditor.AddNewScore(2);
        Assert.Equal((2m, 1), (auditor.Score, auditor.ScoreCount));
    }
}
