namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Messages the modal panel can show.
    /// </summary>
    public enum ModalMessages
    {
        InvalidProfile,
        MissingController
    }
}
