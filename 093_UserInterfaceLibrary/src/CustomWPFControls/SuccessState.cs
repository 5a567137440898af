/*
 * Declares a three-valued outcome: failed, still in progress, or succeeded.
 */
using System.Windows.Controls;
using System.Windows;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public enum SuccessState
    {
        Fail,
        InProgress,
        Success
    }
}
