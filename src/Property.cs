/*
 * The abstract base of every workflow property, holding its name, raw string Value and flags;
 * subclasses convert Value to and from a typed form through GetTypedValue and SetTypedValue.
 */
using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model.Validators;

namespace Welrodex.App.Model
{
    public abstract class Property
    {
        [Required]
        [StringLength(30)]
        [ReservedKeywordValidator]
        public string Name { get; set; }
        public abstract PropertyType Type { get; }
        public string Value { get; set; }
        public bool Transient { get; set; }
        public bool Unique { get; set; }
        public bool IsGlobal { get; set; }
        public bool IsIndexed { get; set; }

        public abstract object GetTypedValue();
        public abstract void SetTypedValue(object value);

        public bool IsItemProperty()
        {
            return !IsGlobal && !Transient;
        }

        /// <summary>
        /// Is Id-property (fk conversion)
        /// </summary>
        public bool IsIdProperty()
        {
            // A property named exactly "Id" (case-sensitive) counts as an id even when its Type is
            // not Fk.
            return Type == PropertyType.Fk || Name == "Id";
        }

        public PropertyType GetEffectiveType()
        {
            // So any property named "Id" reports Fk as its effective type; an IntegerProperty
            // named "Id" yields Fk instead of Integer.
            return !IsIdProperty() ? Type : PropertyType.Fk;
        }
    }
}
