/*
 * Account record under a discriminator that stores the subscription's ValidUntil value.
 */
using Dahomey.Json.Attributes;
using Welrodex.Model;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("SubscriptionMetadata")]
    public class SubscriptionMetadata : AccountMetadata
    {
        public long ValidUntil { get; set; }
    }
}
