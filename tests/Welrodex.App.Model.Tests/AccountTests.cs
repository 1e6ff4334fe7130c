/*
 * Tests the views derived on profiles, credit status responses, verification results and token
 * metadata.
 */
using Welrodex.App.Model;
using Welrodex.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for accounts.
/// </summary>
public class AccountTests
{
    [Fact]
    public void ProfileMetadata_ReportsSubscriptionUpdatesAndAdminRights()
    {
        var claims = new ProfileClaims();
        var profile = new ProfileMetadata { Claims = claims, AaDisabled = true, PlanName = "Admin", Plan = "Basic", PlanExpiry = DateTimeOffset.UtcNow.AddDays(1) };

        // With an expiry a day ahead the subscription is active, and IsAdmin follows PlanName
        // rather than Plan.
        Assert.True(profile.HasActiveSubscription());
        Assert.True(profile.IsAdmin);
        // HasUpdates is false only for the same claims object with AaEnabled the opposite of
        // AaDisabled. A flipped flag or a new but empty claims object both count as updates.
        Assert.False(profile.HasUpdates(new UserSession { Claims = claims, AaEnabled = false }));
        Assert.True(profile.HasUpdates(new UserSession { Claims = claims, AaEnabled = true }));
        Assert.True(profile.HasUpdates(new UserSession { Claims = new ProfileClaims(), AaEnabled = false }));

        profile.PlanExpiry = null;
        profile.PlanName = "Basic";
        profile.Plan = "Admin";
        // Clearing the expiry ends the subscription, and with "Admin" moved to Plan the profile is
        // no longer an admin.
        Assert.False(profile.HasActiveSubscription());
        Assert.False(profile.IsAdmin);
    }

    [Fact]
    public void ResponsesAndTokens_DeriveTheirViews()
    {
        var credit = new CreditStatusResponse { LeaseTime = TimeSpan.FromMinutes(5) };
        Assert.Equal(TimeSpan.FromMinutes(5).Ticks, credit.LeaseTimeTicks);
        Assert.Equal(TimeSpan.FromMinutes(5), credit.LeaseTime);

        // A result is successful only when it has a profile and no error.
        Assert.True(new VerificationResult { Profile = new ProfileMetadata() }.IsSuccessful);
        Assert.False(new VerificationResult { Profile = new ProfileMetadata(), Error = "expired" }.IsSuccessful);
        Assert.False(new VerificationResult().IsSuccessful);

        Assert.Equal("token-1", new TokenMetadata { Id = "token-1" }.Url);
    }
}
