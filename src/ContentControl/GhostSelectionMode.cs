using System;

namespace Cyravex.Base.Windows.SelectionTool.Controls.ContentControl
{
    /// <summary>
    /// These modes decide how GhostExtendedListBox mirrors the selection. In None mode, every pick
    /// is cleared.
    /// </summary>
    public enum GhostSelectionMode
    {
        Single,
        SingleExtended,
        Multiple,

        None
    }
}
