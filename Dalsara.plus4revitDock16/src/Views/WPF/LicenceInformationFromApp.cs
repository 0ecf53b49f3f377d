/*
 * Value converter that turns an AppDescription into a licence status text for binding. Free and
 * third-party apps get a fixed label. Other apps are looked up by AppShortName in
 * ActivatedAppsController.ValidLicencesSingleton, giving a not-activated label when no licence is
 * found, a network label for network licences, and otherwise a trial or subscription expiry
 * message. Any other input, or an exception, returns the value unchanged. Being its own
 * MarkupExtension, it can be used inline in XAML without a resource.
 */
using Tallenex.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock16.Models.Activation;
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Dalsara.plus4revitDock16.Views.WPF
{
   public class LicenceInformationFromApp: MarkupExtension, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try 
            {
                if(value!=null)
                {
                    AppDescription app=value as AppDescription;
                    if(app!=null)
                    {
                        if (app.AppCommerceType == AppCommercialType.Free)
                           return Ac.Mui.Localization.GetString("labelFreeLicense", "Free License");
                       else if (app.AppCommerceType == AppCommercialType.ThirdPartyActivation)
                            return Ac.Mui.Localization.GetString("labelThirdPartyActivation", "Third-Party License");
                      else
                           {
                                LicenseItemModel item = ActivatedAppsController.ValidLicencesSingleton.GetLicence(app.AppShortName);

                                if (item != null)
                            {
                                if(item.IsNetworkLicence)
                            {
                                    return Ac.Mui.Localization.GetString("labelNetworkLicense", "Network License");
                            }
                                else
                                {


                        DateTime time = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Local);

                        // TimeSpan.Days truncates toward zero, so a licence valid for 2 days 20
                        // hours more gives "2", and one ending in 23 hours gives "0".
                        string expireNumberOfDomains = item.ValidUntil.Subtract(time).Days.ToString();

                                     string licenceMsg= Ac.Mui.Localization.GetString("labelTrial", "Trial");
                                    if (item.IsSubscription)
                                         licenceMsg = Ac.Mui.Localization.GetString("labelSubscription", "Subscription");


                                     // The day count is compared as text: "0" picks the
                                     // expires-today message, and any other count fills {1}; with
                                     // the fallback formats this gives, for example, "Subscription
                                     // expires in 5 days".
                                     if(expireNumberOfDomains=="0")
                           
                                    return string.Format(Ac.Mui.Localization.GetString("messageLicenseExpiresToday", "{0} expires today"), licenceMsg);

                                else
                                    return string.Format(Ac.Mui.Localization.GetString("messageLicenseExpiresInXdays", "{0} expires in {1} days"), licenceMsg, expireNumberOfDomains);
                                   
                                }
                            }
                            else
                                   return Ac.Mui.Localization.GetString("labelNotActivated", "Not Activated");
                        
                    }

                    }
                }
            }
               catch { }
            // Reached for null input, for non-AppDescription input and after a swallowed
            // exception, so the binding shows the raw value.
            return value;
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
