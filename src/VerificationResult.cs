/*
 * Outcome of a profile verification; successful only with a profile and a blank error.
 */
using System.Text.Json.Serialization;

namespace Welrodex.App.Model
{
    public class VerificationResult
    {
        public ProfileMetadata Profile { get; set; }
        public string Error { get; set; }
        [JsonIgnore]
        public bool IsSuccessful => Profile != null && string.IsNullOrWhiteSpace(Error);
    }
}
