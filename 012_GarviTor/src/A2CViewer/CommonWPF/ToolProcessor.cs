/*
 * Sends one progress message to the optional callback and returns true with no error.
 */
using System;

namespace GarviTor.A2CViewer.CommonWPF;

public class ToolProcessor(Action<string> onProgressUpdate)
{
    public bool DoProcessing(out string errorMessage)
    {
        errorMessage = "";
        onProgressUpdate?.Invoke("Starting processing...");
        return true;
    }
}
