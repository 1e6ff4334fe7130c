// Stand-in for the Dahomey.Json package, which no registry here serves.
using System.Reflection;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Dahomey.Json.Attributes;

namespace Dahomey.Json.Serialization.Conventions
{
    /// <summary>
    /// Holds the discriminator conventions and the types written with a discriminator.
    /// </summary>
    public class DiscriminatorConventionRegistry
    {
        private readonly List<IDiscriminatorConvention> _conventions = new();
        private readonly List<Type> _types = new();

        public void ClearConventions()
        {
            _conventions.Clear();
        }

        public void RegisterConvention(IDiscriminatorConvention convention)
        {
            _conventions.Add(convention);
        }

        public void RegisterType(Type type)
        {
            _types.Add(type);
        }

        /// <summary>
        /// Declares every registered type as a derived type of each of its base types, under its
        /// JsonDiscriminator value or else its name.
        /// </summary>
        internal void Apply(JsonTypeInfo typeInfo)
        {
            var convention = _conventions.FirstOrDefault();
            if (convention == null || typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            var derivedTypes = _types.Where(typeInfo.Type.IsAssignableFrom).ToList();
            if (derivedTypes.Count == 0)
            {
                return;
            }

            typeInfo.PolymorphismOptions = new JsonPolymorphismOptions { TypeDiscriminatorPropertyName = convention.MemberName };
            foreach (var type in derivedTypes)
            {
                var discriminator = type.GetCustomAttribute<JsonDiscriminatorAttribute>(false)?.Discriminator ?? type.Name;
                typeInfo.PolymorphismOptions.DerivedTypes.Add(new JsonDerivedType(type, discriminator));
            }
        }
    }
}
