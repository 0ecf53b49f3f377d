using System;
using System.Reflection;
using System.Windows.Markup;
using System.Linq;
using System.Windows;
using Dalsara.plus4revitDock16.Views.WPF.Extensions;

namespace Dalsara.plus4revitDock16.Views.WPF.MarkupExtensions
{
    /// <summary>
    /// Markup extension that supplies an enum's values as EnumerationMember items, sorted by their
    /// localized descriptions.
    /// </summary>
    public class MultilangEnumerationExtensionOrdered : MarkupExtension
    {
        private Type _enumType;

        /// <summary>
        /// Constructor
        /// </summary>
        public MultilangEnumerationExtensionOrdered(Type enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException("enumType");

            EnumType = enumType;
        }

        /// <summary>
        /// The type to convert to an enumerable type source.
        /// </summary>
        public Type EnumType
        {
            get { return this._enumType; }
            private set
            {
                if (_enumType == value)
                    return;

                // Nullable enum types pass this check because the underlying type is the one
                // tested.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;

                if (enumType.IsEnum == false)
                    throw new ArgumentException("Type must be an Enum.");

                this._enumType = value;
            }
        }
        public string GetMultilanguageString(Object enumValue)
        {
            if (enumValue != null)
            {
                // The field is looked up by the value's name, so a value matching no single
                // member, such as combined flags like "A, B", finds no field and yields an empty
                // string.
                FieldInfo fi = enumValue.GetType().GetField(enumValue.ToString());

                if (fi != null)
                {
                    LocalizedAttribute[] attributes = (LocalizedAttribute[])fi.GetCustomAttributes(typeof(LocalizedAttribute), false);

                    // Falls back to the enum member name when there is no LocalizedAttribute or
                    // its Description is empty.
                    return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : enumValue.ToString();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// When implemented in a derived class, returns an object that is set as the value 
        /// of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // A nullable enum type lists the values of its enum.
            Array enumValues = Enum.GetValues(Nullable.GetUnderlyingType(EnumType) ?? EnumType);

            // OrderBy uses the default culture-sensitive string comparison on Description, so the
            // order follows the localized text, not the numeric enum values.
            return (from object enumValue in enumValues
                    select new EnumerationMember { Value = enumValue, Description = GetMultilanguageString(enumValue) }).OrderBy(x => x.Description).ToArray();
        }


        /// <summary>
        /// Class for handling enumeration members.
        /// </summary>
        public class EnumerationMember
        {
            public String Description { get; set; }
            public Object Value { get; set; }
        }
    }
}
