namespace VELNONOR.Presentation.Controls.Symbols
{
    /// <summary>
    /// The suite's icons; each value is the code point of its glyph in the Segoe MDL2 Assets font.
    /// </summary>
    public enum Symbol
    {
        Back = 0xE72B,
        Cancel = 0xE711,
        Document = 0xE8A5,
        Download = 0xE896,
        Home = 0xE80F,
        Play = 0xE768,
        RecordToMagnetic = 0xE7C8,
        Redo = 0xE7A6,
        Refresh = 0xE72C,
        Repair = 0xE90F,
        SwitchChannel = 0xE8AB,
        SyncIcon = 0xE895,
        Uninstall = 0xE74D,
        Update = 0xE777
    }
}
