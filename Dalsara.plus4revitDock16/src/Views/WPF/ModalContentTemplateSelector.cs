/*
 * Template selector that picks the DataTemplate for a modal dialog from the Code of its
 * ModalContentModel. Each template comes from a settable property, and one left unset is returned
 * as null for its code.
 */
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Models.Activation;
using System.Windows;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public class ModalContentTemplateSelector: DataTemplateSelector
    {
        public DataTemplate TrialFormTemplate { get; set; }
        public DataTemplate ManualActivationFormTemplate { get; set; }
        public DataTemplate TrialMessageAfterSubmit { get; set; }
        public DataTemplate TrialAwaitForoServer { get; set; }
        public DataTemplate YesNoWindow { get; set; }
        public DataTemplate DownloadProgress { get; set; }
        public DataTemplate FreeToolClientInfo { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                // Items that are null or not a ModalContentModel skip the switch and receive
                // TrialFormTemplate.
                if(item!=null && item is ModalContentModel)
                {
                    // Code alone decides the template; no other member of the model is read.
                    ModalContentWindowType type = (item as ModalContentModel).Code;

                    switch(type)
                    {
                        case ModalContentWindowType.TrialForm:
                            return TrialFormTemplate;
                        case ModalContentWindowType.ManualActivationFormTemplate:
                            return ManualActivationFormTemplate;
                        case ModalContentWindowType.Message:
                        case ModalContentWindowType.TrialMessage:
                            return TrialMessageAfterSubmit;
                        case ModalContentWindowType.ProgressBarWaiting:
                            return TrialAwaitForoServer;
                        case ModalContentWindowType.YesNoMessage:
                            return YesNoWindow;
                        case ModalContentWindowType.DownloadProgress:
                            return DownloadProgress;
                        case ModalContentWindowType.FreeToolClientInfo:
                            return FreeToolClientInfo;
                        // Codes not listed in this switch break out and fall to the
                        // TrialFormTemplate default below, as does any exception in the lookup.
                        default:
                            break;
                    }
                }
            }
            catch { }

            //by default it returns trial
            return TrialFormTemplate;
        }
    }
}
