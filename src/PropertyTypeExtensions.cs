/*
 * Maps the PropertyType enumeration to .NET types, sample values, HTML input attributes and new
 * Property instances. It also supplies helpers that extend or filter property sequences. The
 * sequence helpers filter and append lazily through LINQ, but the synthetic properties they append
 * are created once per call, when the helper runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    public static class PropertyTypeExtensions
    {
        /// <summary>
        /// Builds a lookup key of the form flow URL, colon, member-cased property name, so
        /// properties with the same name in different flows stay distinct.
        /// </summary>
        public static string GetKey(this Property property, string flowUrl)
        {
            return flowUrl + ":" + (property?.Name).ToMemberCase();
        }
        
        /// <summary>
        /// Appends the synthetic workflow-address and workflow-owner properties after the source
        /// items and leaves the source order intact.
        /// </summary>
        public static IEnumerable<AddressProperty> WithWorkflowAndOwnerAddress(this IEnumerable<AddressProperty> source)
        {
            return source.Concat(new AddressProperty[]
            {
                new WorkflowAddressProperty(),
                new WorkflowAddressOwnerProperty()
            });
        }
        
        /// <summary>
        /// Works the same way as the method above but appends only the owner property.
        /// </summary>
        public static IEnumerable<AddressProperty> WithOwnerAddress(this IEnumerable<AddressProperty> source)
        {
            
            return source.Concat(new AddressProperty[]
            {
                new WorkflowAddressOwnerProperty()
            });
        }
        
        /// <summary>
        /// Widens the sequence to Property so that a CallerAddressProperty, which need not be a T,
        /// can be appended at the end.
        /// </summary>
        public static IEnumerable<Property> WithCallerAddress<T>(this IEnumerable<T> source) where T : Property
        {
            return source.Concat(new Property[]
            {
                new CallerAddressProperty()
            });
        }

        /// <summary>
        /// Removes any address property whose name equals the restricted access right's address
        /// name. If the access right, its address or that name is null, every property is kept.
        /// Example: rights on "Buyer" drop the property named "Buyer".
        /// </summary>
        public static IEnumerable<AddressProperty> WithoutUser(this IEnumerable<AddressProperty> source,
            RestrictedAccessRight accessRights)
        {
            return source.Where(x => accessRights?.Address?.Name == null || accessRights.Address.Name != x.Name);
        }

        public static bool IsCompatibleWith(this Property prop1, Property prop2)
        {
            if (prop1 == null || prop2 == null)
            {
                return false;
            }
            
            // Returns true when either runtime type equals or derives from the other, so the check
            // is symmetric; two instances of the same class always match.
            return prop1.GetType().IsAssignableFrom(prop2.GetType()) ||
                   prop1.GetType().IsAssignableTo(prop2.GetType());
        }

        /// <summary>
        /// Matches the reserved names id and status without regard to case; a null property or name
        /// gives false.
        /// </summary>
        public static bool IsSystemProperty(this Property property)
        {
            return property?.Name?.ToLower() == "id" || property?.Name?.ToLower() == "status";
        }
        
        /// <summary>
        /// Most types map to nullable .NET types so that an unset value can be represented. Enum
        /// maps to non-nullable int, the two address-info types map to object, and any other type
        /// maps to string.
        /// </summary>
        public static Type ToNetType(this PropertyType propertyType)
        {
            return propertyType switch
            {
                PropertyType.Integer => typeof(long?),
                PropertyType.Date => typeof(DateTimeOffset?),
                PropertyType.Boolean => typeof(bool?),
                PropertyType.Money => typeof(decimal?),
                PropertyType.Float => typeof(decimal?),
                PropertyType.AddressInfo => typeof(object),
                PropertyType.AddressAndPersonInfo => typeof(object),
                PropertyType.Fk => typeof(long?), // to allow param to be null for initialiser
                PropertyType.Timestamp => typeof(long?),
                PropertyType.Enum => typeof(int),
                _ => typeof(string),
            };
        }
        
        /// <summary>
        /// Returns fixed sample values per type. Integer-like types give a boxed int 10, Money and
        /// Float give a double, the info types give anonymous objects, and unlisted types give a
        /// string.
        /// </summary>
        public static object? GetDefaultValue(this PropertyType propertyType)
        {
            return propertyType switch
            {
                PropertyType.Integer => 10,
                PropertyType.Fk => 10,
                PropertyType.Timestamp => 10,
                PropertyType.Date => DateTimeOffset.UtcNow,
                PropertyType.Boolean => true,
                PropertyType.Enum => 1,
                PropertyType.Money => 1000d,
                PropertyType.Float => 1000d,
                PropertyType.AddressInfo => new { Street = "test street", Region = "test region", PostalCode = "11111", Country = "test country" },
                PropertyType.AddressAndPersonInfo => new { Name = "test name", Email = "test email", Street = "test street", Region = "test region", PostalCode = "11111", Country = "test country" },
                PropertyType.Address => "0x0f0f0f0f0f0f0f",
                PropertyType.RestrictedAddress => "0x0f0f0f0f0f0f0f",
                _ => "test data"
            };
        }

        /// <summary>
        /// Yields HTML input type names. Timestamp uses datetime-local, and anything not listed,
        /// Boolean included, falls back to text.
        /// </summary>
        public static string? ToInputType(this PropertyType propertyType)
        {
            return propertyType switch
            {
                PropertyType.Date => "date",
                PropertyType.Integer => "number",
                PropertyType.Timestamp => "datetime-local",
                PropertyType.Float => "number",
                _ => "text"
            };
        }

        /// <summary>
        /// Float inputs get step "any" so that HTML number fields accept fractional values instead
        /// of the default whole-number step. Other types get null, which means no step attribute.
        /// </summary>
        public static string? ToInputStep(this PropertyType propertyType)
        {
            if (propertyType == PropertyType.Float)
            {
                return "any";
            }

            return null;
        }
        
        /// <summary>
        /// Creates a fresh, empty Property subclass for each listed type. Only MoneyProperty
        /// receives the currency and features, and any unlisted type throws ArgumentException.
        /// </summary>
        public static Property ToProperty(this PropertyType propertyType, Currency currency, WorkflowFeatures features)
        {
            Property? prop = null;
            switch (propertyType)
            {
                case PropertyType.String:
                    prop = new StringProperty();
                    break;
                case PropertyType.Integer:
                    prop = new IntegerProperty();
                    break;
                case PropertyType.Money:
                    prop = new MoneyProperty(currency, features);
                    break;
                case PropertyType.Address:
                    prop = new AddressProperty();
                    break;
                case PropertyType.RestrictedAddress:
                    prop = new RestrictedAddressProperty();
                    break;
                case PropertyType.Enum:
                    prop = new EnumProperty();
                    break;
                case PropertyType.Float:
                    prop = new FloatProperty();
                    break;
                case PropertyType.Date:
                    prop = new DateProperty();
                    break;
                case PropertyType.Image:
                    prop = new ImageProperty();
                    break;
                case PropertyType.Blob:
                    prop = new BlobProperty();
                    break;
                case PropertyType.Boolean:
                    prop = new BooleanProperty();
                    break;
                case PropertyType.AddressInfo:
                    prop = new AddressInfoProperty();
                    break;
                case PropertyType.AddressAndPersonInfo:
                    prop = new AddressAndPersonInfoProperty();
                    break;
                case PropertyType.Fk:
                    prop = new ForeignKeyProperty();
                    break;
                case PropertyType.Timestamp:
                    prop = new TimestampProperty();
                    break;
                default:
                    throw new ArgumentException("Cannot determine object for property type " + propertyType.ToString());
            }

            return prop;
        }
        
        /// <summary>
        /// Builds the property through the overload above and then assigns the name, so unlisted
        /// types still throw.
        /// </summary>
        public static Property ToProperty(this PropertyType propertyType, string name, Currency currency, WorkflowFeatures features)
        {
            var prop = propertyType.ToProperty(currency, features);
            prop.Name = name;

            return prop;
        }
    }
}
