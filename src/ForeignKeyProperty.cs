/*
 * An integer property whose type is Fk, so Property.IsIdProperty treats it as an id; FlowUrl holds
 * a URL string alongside it.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("ForeignKeyProperty")]
    public class ForeignKeyProperty : IntegerProperty
    {
        public override PropertyType Type => PropertyType.Fk;

        public string FlowUrl { get; set; }
    }
}
