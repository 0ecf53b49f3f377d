using System;
using System.ComponentModel;
using Ac.Mui;

namespace Dalsara.plus4revitDock16.Views.WPF.Extensions
{
    /// <summary>
    /// Description of an enum member, looked up by key in the current language.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedAttribute : DescriptionAttribute
    {
        private readonly string _key;

        public LocalizedAttribute(string key, string defaultDescription) : base(defaultDescription)
        {
            _key = key;
        }

        public override string Description
        {
            get { return Localization.GetString(_key, DescriptionValue); }
        }
    }
}
