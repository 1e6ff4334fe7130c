// Stand-in for the Dahomey.Json package, which no registry here serves.
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Dahomey.Json.Serialization.Conventions;

namespace Dahomey.Json
{
    public static class JsonSerializerOptionsExtensions
    {
        private static readonly ConditionalWeakTable<JsonSerializerOptions, DiscriminatorConventionRegistry> Registries = new();

        /// <summary>
        /// Gives the options a discriminator registry and a contract resolver that consults it.
        /// </summary>
        public static JsonSerializerOptions SetupExtensions(this JsonSerializerOptions options)
        {
            var registry = options.GetDiscriminatorConventionRegistry();
            options.TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { registry.Apply } };
            return options;
        }

        public static DiscriminatorConventionRegistry GetDiscriminatorConventionRegistry(this JsonSerializerOptions options)
        {
            return Registries.GetValue(options, _ => new DiscriminatorConventionRegistry());
        }
    }
}
