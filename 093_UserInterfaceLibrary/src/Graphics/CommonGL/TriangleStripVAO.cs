using OpenTK.Graphics.OpenGL4;
using OpenTK.WinForms;
using UserInterfaceLibrary._3DViewer;

namespace UserInterfaceLibrary.Graphics.CommonGL;

/// <summary>
/// Implements ITriangleStripVAO interface and stores points in a Vertex Array Object (VAO) suitable for drawing as a triangle strip under OpenGL.
/// </summary>
public class TriangleStripVAO : ITriangleStripVAO
{
    #region Public properties

    /// <summary>
    /// Handle of the OpenGL vertex array object created in the constructor; it is zero-based state
    /// owned by this instance and deleted on disposal.
    /// </summary>
    public int VAO { get { return m_VAO; } }

    /// <summary>
    /// Checked by the caller; Draw itself never reads this flag.
    /// </summary>
    public bool IsVisible { get; set; } = true;

    /// <summary>
    /// When true, Draw enables blending only for its own draw call and disables it again
    /// afterwards.
    /// </summary>
    public bool Blend { get; set; } = false;

    public bool MarkForDisposal { get; set; } = false;

    public DimensionType CameraProjectionType { get; set; } = DimensionType.ThreeDimensional;

    #endregion

    #region Private variables

    private bool m_DisposedValue;

    private int m_VAO;

    private int m_VertexCount;

    /// <summary>
    /// Every buffer created with the VAO is recorded here so DisposeBuffers can delete each one.
    /// </summary>
    private List<int> m_BufferIndices = new ();

    private GLControl? m_GLControl;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="vertices">a set of points to store in a 3D VAO: each array item = [ X, Y, Z ] </param>
    /// <param name="gLControl">reference to the OpenTK GLControl used to view the data</param>
    public TriangleStripVAO(PointDataContainer[] vertices, GLControl gLControl)
    {
        m_GLControl = gLControl;
        GraphicsFunctions.CreateBuffers(vertices, out int vao, out int vbo);
        m_VAO = vao;
        m_BufferIndices.Add(vbo);
        // One PointDataContainer is one vertex, so the count equals the array length.
        m_VertexCount = vertices.Length;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="vertices">a set of 3D points to store in a VAO (in the format X,Y,Z; X,Y,Z; X,Y,Z</param>
    /// <param name="rGBA">colour data for each point (in the format R,G,B,A; R,G,B,A; R,G,B,A)</param>
    /// <param name="gLControl">reference to the OpenTK GLControl used to view the data</param>
    public TriangleStripVAO(float[] vertices, float[] rGBA, GLControl gLControl)
    {
        m_GLControl = gLControl;
        GraphicsFunctions.CreateBuffers(vertices, rGBA, out int vao, out int vertBuf, out int colBuf);
        m_VAO = vao;
        m_BufferIndices.Add(vertBuf);
        m_BufferIndices.Add(colBuf);
        // Positions are packed as three floats per point, so 30 floats give a count of 10
        // vertices.
        m_VertexCount = vertices.Length / 3;
    }

    #endregion

    /// <summary>
    /// Interface method used to draw the material stored in the VAO.
    /// </summary>
    public void Draw()
    {
        // An empty VAO is skipped so no draw call is issued with a count of zero.
        if (m_VertexCount == 0)
        {
            return;
        }
        GL.BindVertexArray(m_VAO);
        if (Blend)
        {
            // The blend state is global to the context, so it is switched off again after drawing
            // to keep other VAOs unaffected.
            GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactor.OneMinusSrcAlpha);
            GL.Enable(EnableCap.Blend);
        }
        GL.DrawArrays(PrimitiveType.TriangleStrip, 0, m_VertexCount);
        if (Blend)
        {
            GL.Disable(EnableCap.Blend);
        }
        // Unbinding leaves no VAO bound, so later buffer calls cannot change this VAO by mistake.
        GL.BindVertexArray(0);
    }

    /// <summary>
    /// Deletes said buffers safely together with the VAO from OpenGL, then performs finalisation.
    /// </summary>
    private void DisposeBuffers()
    {
        // GL deletions must run with the control's context current, hence the lock helper.
        GraphicsFunctions.LockGLContext(m_GLControl, () =>
        {
            // Buffers and the VAO are unbound before deletion so no binding still points at
            // deleted names.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindVertexArray(0);
            foreach (var buf_ind in m_BufferIndices)
            {
                GL.DeleteBuffer(buf_ind);
            }
            GL.DeleteVertexArray(m_VAO);
        });
    }

    #region Disposing

    /// <summary>
    /// Runs the GL cleanup on the Dispose path only; the flag makes repeated calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!m_DisposedValue)
        {
            if (disposing)
                DisposeBuffers();
            m_GLControl = null;
            m_DisposedValue = true;
        }
    }

    ~TriangleStripVAO()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // The buffers are already released, so the finalizer does not need to run.
        GC.SuppressFinalize(this);
    }

    #endregion
}
