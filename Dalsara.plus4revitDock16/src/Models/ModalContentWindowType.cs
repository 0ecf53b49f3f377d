namespace Dalsara.plus4revitDock16.Models
{
    /// <summary>
    /// Which template the modal content presenter shows for a ModalContentModel.
    /// </summary>
    public enum ModalContentWindowType
    {
        Message,
        TrialForm,
        ManualActivationFormTemplate,
        TrialMessage,
        ProgressBarWaiting,
        YesNoMessage,
        DownloadProgress,
        FreeToolClientInfo
    }
}
