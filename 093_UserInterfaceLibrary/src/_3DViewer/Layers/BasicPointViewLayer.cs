using PointsLib;
using PointsLib.Rendering;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using MathsLib;
using UserInterfaceLibrary.Graphics;
using static UserInterfaceLibrary._3DViewer.UIBehaviours.ZoomScrollWheelBehaviour;

namespace UserInterfaceLibrary._3DViewer.Layers;

/// <summary>
/// An implementation of <see cref="IViewLayer{T}"/> that provides default behaviours.
/// </summary>
/// <typeparam name="T">The type of points that the layer supports - must be at least <see cref="IColourable3DPoint"/>.</typeparam>
public abstract class BasicPointViewLayer<T> : BasicViewLayer, IViewLayer<T>
    where T : IColourable3DPoint
{
    /// <summary>
    /// All points are a minimum size of 1/s_PointSizeMultiplier.
    /// </summary>
    private const float s_PointSizeMultiplier = 1024.0f;

    /// <summary>
    /// All points are the same size. Size is the size in multiples of 1/s_PointSizeMultiplier.
    /// </summary>
    private const float s_DefaultPointSize = 2.5f;

    /// <summary>
    /// Gets the provider for this layer.
    /// </summary>
    protected I3DViewerPointProvider<T> PointProvider { get; set; }

    /// <inheritdoc/>
    public virtual long PointCount => 0L;

    /// <inheritdoc/>
    public virtual bool HasDefinedCentre => PointProvider?.PointSource is not null && PointProvider.PointSource.Any();

    /// <inheritdoc/>
    public virtual I3DCoordinate CentralCoordinate
    {
        get
        {
            if (HasDefinedCentre)
            {
                // The centre is the mean of the points, not the middle of their extent.
                return CoordinateFactory.Create3DCartesian(PointProvider.PointSource.MeanX, PointProvider.PointSource.MeanY, PointProvider.PointSource.MeanZ);
            }

            return CoordinateFactory.Create3DCartesian(0, 0, 0);
        }
    }

    /// <inheritdoc/>
    public virtual double DistanceScale
    {
        get
        {
            if (!HasDefinedCentre)
            {
                // With no points, a fixed scale of 10 is returned in place of the extent diagonal.
                return 10.0;
            }

            var extent = Extent3D.From(PointProvider.PointSource);
            // The extent's 3D diagonal length; a 3 by 4 by 12 box gives 13.
            return Math.Sqrt((((extent.MaxX - extent.MinX) * (extent.MaxX - extent.MinX)) + ((extent.MaxY - extent.MinY) * (extent.MaxY - extent.MinY)) + ((extent.MaxZ - extent.MinZ) * (extent.MaxZ - extent.MinZ))));
        }
    }

    /// <summary>
    /// Gets or sets the size of all "normal" points - are divided by s_PointSizeMultiplier to get actual size.
    /// </summary>
    private float m_PointSize = s_DefaultPointSize;

    /// <summary>
    /// Gets the calculated point size based on the pipeline's screen width.
    /// </summary>
    protected float PointSize
    {
        get { return m_PointSize; }
        private set
        {
            if (m_PointSize != value)
            {
                m_PointSize = value;
            }
        }
    }

    /// <summary>
    /// Gets the size of selected points.
    /// </summary>
    protected float SelectedPointSize
    {
        get { return m_SelectedPointSize; }
        private set
        {
            if (m_SelectedPointSize != value)
            {
                m_SelectedPointSize = value;
            }
        }
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="BasicPointViewLayer{T}"/> class.
    /// </summary>
    /// <param name="layerName">A unique identifier for the view layer.</param>
    /// <param name="updateBehaviour">The behaviour on layer updates; defaults to clearing the selection.</param>
    protected BasicPointViewLayer(string layerName, ILayerUpdateBehaviour updateBehaviour) : base(layerName, updateBehaviour ?? new ClearSelectionOnUpdate())
    {
    }

    /// <inheritdoc/>
    public virtual void UpdatePointSize(int screenWidth, float pointSize)
    {
        this.UpdatePointSize(screenWidth, pointSize, pointSize);
    }

    /// <inheritdoc/>
    public virtual void UpdatePointSize(int screenWidth, float pointSize, float selectedPointSize)
    {
        // Size scales with screen width relative to 1024 pixels: a size of 2.5 at 2048 pixels
        // gives 5. It is clamped to at least 0.25, while the selected size is used unscaled.
        this.PointSize = Math.Max(0.25f, pointSize * (screenWidth / s_PointSizeMultiplier));
        this.SelectedPointSize = selectedPointSize;
    }

    /// <inheritdoc/>
    public virtual void SetColourisation(bool isColourised, float minZ = float.NaN, float maxZ = float.NaN)
    {
        this.SetColourisation(isColourised, defaultColor: Color.FromArgb(160, 160, 160), minZ: minZ, maxZ: maxZ);
    }

    /// <inheritdoc/>
    public virtual void SetColourisation(bool isColourised, Color defaultColor, float minZ = float.NaN, float maxZ = float.NaN)
    {
        m_IsColourised = isColourised;
        m_ColouriseColour = defaultColor;
        // Setting this flag makes the buffers be rebuilt on the next use so the new colouring
        // shows.
        m_RefreshBuffers = true;
    }

    /// <inheritdoc/>
    public virtual void ColourByIntensity(ushort minimum, ushort maximum, Color minimumColour, Color maximumColour)
    {
        m_IsColourised = true;
        m_ColouriseColour = Color.FromArgb(160, 160, 160);
        m_RefreshBuffers = true;
    }

    /// <inheritdoc/>
    public virtual void ColourByLogIntensity(ushort minimum, ushort maximum, Color minimumColour, Color maximumColour)
    {
        this.ColourByIntensity(minimum, maximum, minimumColour, maximumColour);
    }

    /// <summary>
    /// Event handling for changes in point provider layer.
    /// </summary>
    /// <param name="sender">Underlying point provider instance.</param>
    /// <param name="e">Event Args about the actual change (see also <see cref="I3DViewerPointProvider{T}.InnerLayerPropertyChanged"/>.</param>
    protected virtual void OnPointProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(I3DViewerPointProvider<T>.PointSource))
        {
            // The extent is recomputed whenever the provider's point source changes, so consumers
            // of Extent follow the data.
            Extent = Extent3D.From(PointProvider.PointSource);
        }
    }

    /// <summary>
    /// Sets this classes point provider to the specified provider.
    /// </summary>
    /// <param name="provider">The new point provider to assign.</param>
    protected void SetProvider(I3DViewerPointProvider<T> provider)
    {
        provider = provider ?? throw new ArgumentNullException(nameof(provider));

        // Only the first provider is taken; later calls are ignored until DisposePointProvider
        // clears it.
        if (this.PointProvider == null)
        {
            this.PointProvider = provider;

            this.PointProvider.PropertyChanged += OnPointProviderPropertyChanged;
            // A change event is raised by hand so the extent is set right away from the data the
            // provider already holds.
            this.OnPointProviderPropertyChanged(this, new PropertyChangedEventArgs(nameof(I3DViewerPointProvider<T>.PointSource)));
        }
    }

    /// <summary>
    /// Disposes of the current point provider.
    /// </summary>
    protected void DisposePointProvider()
    {
        if (this.PointProvider != null)
        {
            // Unsubscribes so the provider no longer holds a reference to this layer through its
            // event.
            this.PointProvider.PropertyChanged -= OnPointProviderPropertyChanged;
            this.PointProvider = null;
        }
    }

    private bool disposedValue = false;
    private float m_SelectedPointSize;

    /// <summary>
    /// Releases all unmanaged resources and optionally releases managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c>: releases both unmanaged and managed resources; <c>false</c>: releases only unmanaged resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                DisposePointProvider();
            }

            // Buffers are released on both the dispose and finaliser paths, while the provider is
            // only unhooked on explicit dispose.
            DisposeBuffers();
            this.PointProvider = null;

            disposedValue = true;
        }
    }

    /// <summary>
    /// Finaliser for the <see cref="BasicPointViewLayer{T}"/> class.
    /// </summary>
    ~BasicPointViewLayer()
    {
        Dispose(false);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
