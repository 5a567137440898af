/*
 * Binding whose converter culture is the UI culture of the thread that constructs it.
 */
using System.Threading;
using System.Windows.Data;

namespace UserInterfaceLibrary.CustomWPFProperties
{
    public class LocalisedBinding : Binding
    {
        public LocalisedBinding(string path) : base(path)
        {
            ConverterCulture = Thread.CurrentThread.CurrentUICulture;
        }
    }
}
