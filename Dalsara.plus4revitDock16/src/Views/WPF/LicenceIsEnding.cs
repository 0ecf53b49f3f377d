/*
 * Value converter that yields true when an app's licence is about to end, for binding a warning to
 * an AppDescription. Only Commercial apps with a non-network licence found by AppShortName are
 * checked; every other input, a missing licence, or an exception yields false.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Models.Activation;
using System.Windows.Data;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public class LicenceIsEnding: MarkupExtension, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    AppDescription app = value as AppDescription;
                    if (app != null)
                    {
                        var license = ActivatedAppsController.ValidLicencesSingleton.GetLicence(app.AppShortName);

                        if (license != null)
                        {
                            if (app.AppCommerceType == AppCommercialType.Commercial && !license.IsNetworkLicence)
                            {
                                //check if IsEnding
                                DateTime time = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Local);
                                // Whole days left, truncated toward zero: 10 days 23 hours gives
                                // 10 and yields true, while 11 days 1 hour gives 11 and yields
                                // false.
                                int expireNumberOfDomains = license.ValidUntil.Subtract(time).Days;

                                // The test has no lower bound, so a licence whose ValidUntil has
                                // passed gives a zero or negative count and also yields true.
                                if (expireNumberOfDomains <= 10)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return false;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            //difficult to return activation date in object
            throw new NotSupportedException();
        }
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
