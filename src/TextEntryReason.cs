namespace CellularWarfare
{
    /// <summary>
    /// Reasons for text entry, such as loading, saving or naming.
    /// </summary>
    public enum TextEntryReason
    {
        None, Loading, Saving, EnteringName, NextMap
    }
}
