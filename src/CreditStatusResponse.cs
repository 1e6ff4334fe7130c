/*
 * Carries a credit and quota status; the lease time travels as a raw tick count, and LeaseTime
 * wraps it as a TimeSpan that JSON skips.
 */
using System;
using System.Text.Json.Serialization;

namespace Welrodex.App.Model
{
    public class CreditStatusResponse
    {
        public long LeaseTimeTicks { get; set; }
        public bool WithinQuota { get; set; }
        public int OneTimeCredits { get; set; }
        public int SubscriptionCredits { get; set; }
        public int UsedCredits { get; set; }
        
        [JsonIgnore]
        public TimeSpan LeaseTime
        {
            get => new TimeSpan(LeaseTimeTicks);
            set => LeaseTimeTicks = value.Ticks;
        }

        public SubscriptionStatus Status { get; set; }
    }
}
