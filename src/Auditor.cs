/*
 * Describes an auditor profile, with validation attributes for its form fields, and two helpers.
 * GetTime turns the queue and working hours into a rounded count of eight-hour units. AddNewScore
 * keeps Score as a running average over ScoreCount.
 */
using System.ComponentModel.DataAnnotations;
using Welrodex.Model;

namespace Welrodex.App.Model;

public class Auditor : MetadataBase
{
    [Required(AllowEmptyStrings = false)] public string Name { get; set; }

    [StringLength(150, MinimumLength = 0)]
    public string? Description { get; set; }

    public decimal? Score { get; set; }
    public int? ScoreCount { get; set; }

    [RegularExpression("^@.+", ErrorMessage = "Invalid X.com username format")]
    public string? XProfile { get; set; }

    [RegularExpression("^https://.+", ErrorMessage = "Invalid website address format")]
    public string? Website { get; set; }

    [Required(AllowEmptyStrings = false)] public string GitHubProfile { get; set; }

    [Required(AllowEmptyStrings = false)] public string Logo { get; set; }
    public string? Badge { get; set; }

    public int CountPlatform { get; set; } = 0;

    [Range(1, 50000, ErrorMessage = "Invalid total audits count")]
    public int CountTotal { get; set; } = 0;

    [Range(1, 50000, ErrorMessage = "Invalid queue time")]
    public int QueueHours { get; set; } = 0;

    [Range(1, 50000, ErrorMessage = "Invalid duration")]
    public int DurationHours { get; set; } = 0;

    [ValidateComplexType] public IList<AuditItem> AddOns { get; set; } = new List<AuditItem>();

    [Required] [Display(Name = "wallet address")] public AccountVerification VerifiedAccount { get; set; }

    public bool IsActive { get; set; } = false;

    public int GetTime()
    {
        // Example: QueueHours 20 and DurationHours 16 give 36 / 8 = 4.5, which Math.Round's
        // default to-even mode rounds to 4.
        return Convert.ToInt32(Math.Round((QueueHours + DurationHours) / 8M, 0));
    }

    public void AddNewScore(decimal newScore)
    {
        if (Score == null || ScoreCount == null)
        {
            Score = newScore;
            ScoreCount = 1;
            return;
        }

        // The old average times its count gives back the sum, so Score 4 over 3 reviews plus a new
        // 2 gives (12 + 2) / 4 = 3.5. If Score or ScoreCount is missing, the new score alone
        // becomes the average.
        var total = Score.Value * ScoreCount.Value;

        total += newScore;
        ScoreCount = ScoreCount + 1;
        Score = total / ScoreCount.Value;
    }
}
