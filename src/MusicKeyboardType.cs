namespace DalviTra
{
    /// <summary>The keyboard's message tokens.</summary>
    public enum MusicKeyboardType
    {
        /// <summary>The current note is in the row the message carries.</summary>
        NotePress
    }
}
