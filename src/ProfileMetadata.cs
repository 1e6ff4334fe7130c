/*
 * Holds user-account data: an email update request, the profile record written under a
 * discriminator, and an abstract base for deployed-contract records. ProfileMetadata decides
 * whether the user is an admin from the plan name, whether a plan is still unexpired, and whether
 * a login session disagrees with the stored claims or account-abstraction flag.
 */
using System;
using System.Text.Json.Serialization;
using Dahomey.Json.Attributes;
using Welrodex.Model;
using Welrodex.Model.Services;

namespace Welrodex.App.Model
{
    public class EmailUpdateRequest
    {
        public string Email { get; set; }
        public bool SignUp { get; set; }
    }
    
    [JsonDiscriminator("ProfileMetadata")]
    public class ProfileMetadata : MetadataBase 
    {
        public ProfileMetadata(){}
        public string UserId { get; set; }
        public string MasterUserId { get; set; }
        public string Email { get; set; }
        public bool EmailVerified { get; set; }
        public bool? Newsletter { get; set; }
        public string Plan { get; set; }
        public string PlanName { get; set; }
        public ProfileClaims Claims { get; set; }
        public int MainnetDeployments { get; set; }
        public bool AaDisabled { get; set; }
        public DateTimeOffset? PlanExpiry { get; set; }
        public DateTimeOffset? LatestMainnetDeployment { get; set; }
        public int AiCredits { get; set; }
        public const string AdminPlan = "Admin";
        
        /// <summary>
        /// Compares PlanName, not Plan, against the constant.
        /// </summary>
        public bool IsAdmin => AdminPlan == PlanName;
        public string VerificationToken { get; set; }
        public DateTime? VerificationExpiry { get; set; }
        
        public string AaWallet { get; set; }
        
        public SubscriptionStatus SubscriptionStatus { get; set; }
        public int WorkflowQuota { get; set; }
        
        public bool HasActiveSubscription()
        {
            // A missing expiry becomes the smallest date, so a null PlanExpiry always means no
            // active subscription.
            var planExpiry = PlanExpiry ?? DateTimeOffset.MinValue;
            return planExpiry > DateTimeOffset.UtcNow;
        }

        public bool HasUpdates(UserSession loginResultSession)
        {
            // AaDisabled false with session AaEnabled true counts as no change; claims use !=,
            // which compares references unless ProfileClaims overloads it.
            return loginResultSession.Claims != Claims || loginResultSession.AaEnabled != !AaDisabled;
        }
    }
    /// <summary>
    /// Base for contract records; each subclass defines how its Url is formed.
    /// </summary>
    public abstract class ContractMetadata : AccountMetadata
    {
        public abstract string Url { get; }
        public string User { get; set; }
        public string Symbol { get; set; }
        public bool IsPublic { get;  set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset ModifiedAt { get; set; }
        public string Object { get; set; }
        public string Abi { get; set; }
    }
}
