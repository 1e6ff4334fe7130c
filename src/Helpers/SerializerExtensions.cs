/*
 * Sets up System.Text.Json options for polymorphic types through Dahomey.Json. It drops any
 * existing discriminator conventions, registers one string discriminator under the "_t" property,
 * and then registers each concrete subclass of five base types. The same options object is
 * returned for chaining.
 */
using System.Linq;
using System.Text.Json;
using Dahomey.Json;
using Dahomey.Json.Serialization.Conventions;
using Welrodex.Model;

namespace Welrodex.App.Model.Helpers
{
    public static class SerializerExtensions
    {
        public static JsonSerializerOptions ConfigureWelrodexInheritance(this JsonSerializerOptions options)
        {
            // Configure Dahomey
            options.SetupExtensions();
            var registry = options.GetDiscriminatorConventionRegistry();
            // Clearing first leaves the "_t" convention as the only one registered.
            registry.ClearConventions();
            registry.RegisterConvention(new DefaultDiscriminatorConvention<string>(options, "_t"));

            // Only the assembly that defines LayoutItem is scanned. IsSubclassOf excludes the five
            // base types themselves, and abstract types are dropped.
            var serializableTypes = typeof(LayoutItem).Assembly.GetTypes()
                .Where(type => !type.IsAbstract)
                .Where(type =>
                    type.IsSubclassOf(typeof(LayoutItem))
                    // includes all response types
                    || type.IsSubclassOf(typeof(ResponseBase))
                    || type.IsSubclassOf(typeof(WidgetButton))
                    || type.IsSubclassOf(typeof(GroupTask))
                    || type.IsSubclassOf(typeof(Property))
                )
                .Distinct()
                .ToArray();

            foreach (var type in serializableTypes)
            {
                registry.RegisterType(type);
            }

            return options;
        }
    }
}
