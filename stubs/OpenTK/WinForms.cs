// Stand-in for OpenTK.WinForms.GLControl and GLFWException (OpenTK 4): a Windows Forms control that
// would host an OpenGL context. There is no OpenGL here, so making its context current refuses.
using System;

namespace OpenTK.WinForms
{
    public class GLControl : System.Windows.Forms.UserControl
    {
        public void MakeCurrent()
            => throw new NotSupportedException("OpenGL is not available: OpenTK is a stand-in in this build.");

        public void SwapBuffers()
            => throw new NotSupportedException("OpenGL is not available: OpenTK is a stand-in in this build.");
    }
}

namespace OpenTK.Windowing.GraphicsLibraryFramework
{
    public class GLFWException : Exception
    {
        public GLFWException(string message) : base(message)
        {
        }
    }
}
