namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Texts of ModalConfirmationPage and the user's answer (IsConfirmed) once it closes.
    /// </summary>
    public class ConfirmationModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string CancelButtonText { get; set; }
        public string AcceptButtonText { get; set; }
        public bool IsConfirmed { get; set; }
    }
}
