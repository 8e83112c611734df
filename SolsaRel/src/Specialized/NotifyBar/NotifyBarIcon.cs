namespace SolsaRel.Specialized.NotifyBar
{
    /// <summary>
    /// The kind of message a notify bar shows; it picks the icon, colours and background.
    /// </summary>
    public enum NotifyBarIcon
    {
        Information,
        Success,
        Warning,
        Error,
        Question
    }
}
