/*
 * Runs DataAnnotations validation over model objects and checks the messages returned, in order.
 * The cases cover name rules, enum options, audit items, auditor profiles, access rights,
 * payments, calculations and conditional states.
 */
using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for model validation.
/// </summary>
public class ValidationTests
{
    private static List<string> Validate(object model)
    {
        var results = new List<ValidationResult>();
        // The final true validates every attribute, including ranges and patterns, not only
        // Required. The messages come back in the order the attributes report them.
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        return results.Select(r => r.ErrorMessage!).ToList();
    }

    [Fact]
    public void Names_AreRequiredShortAndNoReservedWord()
    {
        // These names pass for their types. Each rejected name below yields exactly one message,
        // which quotes the name. A missing name or one of 31 characters also yields a single
        // message.
        Assert.Empty(Validate(new StringProperty { Name = "Nft owner" }));
        Assert.Empty(Validate(new State { Name = "Status" }));
        Assert.Empty(Validate(new Transition { Name = "Id" }));

        Assert.Contains("Count", Assert.Single(Validate(new IntegerProperty { Name = "Count" })));
        Assert.Contains("Contract owner", Assert.Single(Validate(new State { Name = "Contract owner" })));
        Assert.Contains("return", Assert.Single(Validate(new Transition { Name = "return" })));
        Assert.Single(Validate(new StringProperty()));
        Assert.Single(Validate(new StringProperty { Name = new string('a', 31) }));
    }

    [Fact]
    public void EnumOptionsAndAuditItems_FollowTheirRules()
    {
        Assert.Equal("Type property should have at least one option", Assert.Single(Validate(new EnumProperty { Name = "Kind" })));
        Assert.Empty(Validate(new EnumProperty { Name = "Kind", EnumValues = { "Small" } }));

        // Setting both Percentage and Cost gives one message that names both. Cost alone,
        // Percentage alone or LocPercentage alone each pass.
        var both = Assert.Single(Validate(new AuditItem { Name = "Review", Percentage = 5, Cost = 100 }));
        Assert.Contains("Percentage", both);
        Assert.Contains("Cost", both);
        Assert.Empty(Validate(new AuditItem { Name = "Review", Cost = 100 }));
        Assert.Empty(Validate(new AuditItem { Name = "Review", Percentage = 5 }));
        Assert.Empty(Validate(new AuditItem { Name = "Review", LocPercentage = 5 }));
    }

    [Fact]
    public void Auditor_NeedsItsRangesFormatsAndRequiredFields()
    {
        var auditor = new Auditor
        {
            Name = "Ann", GitHubProfile = "ann", Logo = "logo.png", CountTotal = 3, QueueHours = 8, DurationHours = 8,
            VerifiedAccount = new AccountVerification(), XProfile = "@ann", Website = "https://ann.example"
        };
        Assert.Empty(Validate(auditor));

        // Breaking five fields yields one message each, in the listed order. The X handle must
        // start with @, and the website must use https.
        auditor.XProfile = "ann";
        auditor.Website = "http://ann.example";
        auditor.QueueHours = 0;
        auditor.Logo = "";
        auditor.VerifiedAccount = null!;
        Assert.Equal(new[] { "Invalid X.com username format", "Invalid website address format", "The Logo field is required.", "Invalid queue time", "The wallet address field is required." },
            Validate(auditor));
    }

    [Fact]
    public void AccessRightsPaymentsAndCalculations_ReportTheirRequiredMessages()
    {
        Assert.Equal("Flow URL required for flow access", Assert.Single(Validate(new WorkflowAccessRight())));
        Assert.Equal("User required for restricted access", Assert.Single(Validate(new RestrictedAccessRight())));
        Assert.Equal("At least one address required for access check", Assert.Single(Validate(new MultipleAddressAccessRight())));
        Assert.Equal(new[] { "Payment target User or Workflow required", "Payment value required" }, Validate(new Payment()));
        // An empty Condition counts as missing, so both calculation messages appear.
        Assert.Equal(new[] { "Missing property for calculation", "Condition missing for calculation" }, Validate(new PropertyCalculation { Condition = "" }));
        // Distinct is used because this message can appear more than once for the same state.
        Assert.Equal("Required conditional state", Validate(new ConditionalState { Name = "Big", Condition = "Price > 1" }).Distinct().Single());
    }
}
