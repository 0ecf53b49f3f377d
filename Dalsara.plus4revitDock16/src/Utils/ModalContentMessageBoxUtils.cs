/*
 * Shows one modal overlay at a time by placing a ModalContentModel, tagged with a
 * ModalContentWindowType code, into a shared content control and toggling a shared modal
 * presenter. Both static fields must be assigned before any Show method runs, or the call throws a
 * NullReferenceException. Each Show method hides the current overlay, swaps in the new model and
 * shows it again, so a new overlay always replaces the previous one. The two methods that return a
 * task complete it when the model raises Closed, passing back the model's YesNoResult.
 */
#region Namespaces

using System.Threading.Tasks;
using Dalsara.plus4revitDock16.Models;
using Dalsara.plus4revitDock16.Views.WPF;

#endregion

namespace Dalsara.plus4revitDock16.Utils
{
   public static class ModalContentMessageBoxUtils
   {
      /// <summary>
      /// Presenter that hides and shows the overlay; shared by every method here.
      /// </summary>
      public static BenjaminGale.Controls.ModalContentPresenter modalPresenter;
      /// <summary>
      /// Control whose Content receives the model, from which the view picks what to display based
      /// on its Code.
      /// </summary>
      public static System.Windows.Controls.ContentControl modalContentPresenter;

      /// <summary>
      /// Clears the trial application state before hiding, and swallows any exception, including
      /// one from an unassigned presenter.
      /// </summary>
      public static void CloseWindow()
      {
         try
         {
            ApplicationControllers.AppForTrial = null;
            modalPresenter.HideModalContent();
         }
         catch
         {
            // Do nothing...
         }
      }

      public static Task<bool> ShowYesNoMessage(string message )
      {
         var tcs = new TaskCompletionSource<bool>();

         var mcm = new ModalContentModel
         {
            Message = message,
            Code = ModalContentWindowType.YesNoMessage
         };
         // Hides first so the old overlay is not visible while its content is replaced.
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = mcm;
         // The task finishes on the first Closed event; until the view raises it, an awaiting
         // caller waits indefinitely.
         mcm.Closed += () => { tcs.SetResult(mcm.YesNoResult); };
         modalPresenter.ShowModalContent();
         return tcs.Task;
      }

      /// <summary>
      /// Nothing here hides this overlay; it stays until another Show method replaces it or
      /// CloseWindow runs.
      /// </summary>
      public static void ShowProgressWaiting()
      {
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = new ModalContentModel
         {
            Code = ModalContentWindowType.ProgressBarWaiting
         };
         modalPresenter.ShowModalContent();
      }

      public static void ShowMessage( string message )
      {
         var model = new ModalContentModel
         { Message = message, Code = ModalContentWindowType.Message};
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = model;
         modalPresenter.ShowModalContent();
      }
      public static void ShowTrialForm()
      {
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = new ModalContentModel
         { Code = ModalContentWindowType.TrialForm};
         modalPresenter.ShowModalContent();
      }
      public static void ShowManualActivationFormTemplate()
      {
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = new ModalContentModel
         { Code = ModalContentWindowType.ManualActivationFormTemplate };
         modalPresenter.ShowModalContent();
      }
      
      /// <summary>
      /// Works like ShowYesNoMessage without a message, returning the answer from the client info
      /// overlay through the same Closed handshake.
      /// </summary>
      public static Task<bool> ShowFreeToolClientInfo()
      {
         modalPresenter.HideModalContent();
         var tcs = new TaskCompletionSource<bool>();
         var mcm = new ModalContentModel
         {
            Code = ModalContentWindowType.FreeToolClientInfo
         };
         modalContentPresenter.Content = mcm;
         mcm.Closed += () => { tcs.SetResult(mcm.YesNoResult); };
         modalPresenter.ShowModalContent();
         return tcs.Task;
      }

      public static void ShowTrialSubmitForm(string message )
      {
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = new ModalContentModel
         { Message = message, Code = ModalContentWindowType.TrialMessage
         };
         modalPresenter.ShowModalContent();
      }

      public static void ShowDowloadProgressBar()
      {
         modalPresenter.HideModalContent();
         modalContentPresenter.Content = new ModalContentModel
         {
            Code = ModalContentWindowType.DownloadProgress
         };
         modalPresenter.ShowModalContent();
      }

   }
}
