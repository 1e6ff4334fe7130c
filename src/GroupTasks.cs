/*
 * Defines task kinds for a group transition, each written to JSON under a discriminator name, plus
 * the data needed to resume a transition on a page, widget or item.
 */
using Dahomey.Json.Attributes;
using System.Text.Json.Serialization;

namespace Welrodex.App.Model
{   
    [JsonDiscriminator("OpenPageTask")]
    public class OpenPageTask : GroupTask
    {
        [JsonIgnore]
        public Page Page { get; set; }

        string _title;
        public string? Expression { get; set; }

        public string? Title
        {
            // An attached page's title wins; the stored title is returned only when Page is null
            // or its Title is null.
            get => Page?.Title ?? _title;
            set => _title = value;
        }
    }
    
    [JsonDiscriminator("WebHookTask")]
    public class WebHookTask : GroupTask
    {
        public string Url { get; set; }
    }
    
    [JsonDiscriminator("SaveSessionPropertyTask")]
    public class SaveSessionPropertyTask : GroupTask
    {
    }

    public class TransitionContinuationData 
    {
        public string? PageTitle { get; set; }
        public string? WidgetId { get; set; }
        public int? ItemId { get; set; }
        public string GroupTransitionId { get; set; }
    }
}
