/*
 * Builds viewport controls for the chosen graphics engine. Only OpenTK produces a control: each
 * call makes a new OpenTKGraphicsContext, wraps it in an OpenTKViewer and sets its viewer factory;
 * every other engine throws NotImplementedException.
 */
using System;
using UserInterfaceLibrary.Graphics.OpenTKGraphics;

namespace UserInterfaceLibrary.Graphics
{
    public class ViewPortFactory
    {
        private readonly GraphicsEngines m_graphicsType;

        public ViewPortFactory(GraphicsEngines graphicsType)
        {
            m_graphicsType = graphicsType;
        }

        public IViewPortControl Create(IViewerFactory viewerFactory)
        {
            switch (m_graphicsType)
            {
                case GraphicsEngines.SharpGL:
                    throw new NotImplementedException("The sharpGL implementation is out of date");

                case GraphicsEngines.OpenTK:
                    {
                        var openTK = new OpenTKGraphicsContext();
                        return Create(viewerFactory, new OpenTKViewer(openTK));
                    }

                case GraphicsEngines.HelixTK:
                default:
                    throw new NotImplementedException("Unknown GraphicsEngine");
            }
        }

        private IViewPortControl Create(IViewerFactory viewerFactory, ViewPortControl viewport)
        {
            // The factory is set here so that a view model assigned later can create its view.
            viewport.ViewerFactory = viewerFactory;
            return viewport;
        }
    }
}
