/*
 * Finds targets in an intensity point cloud. It rasterises the points into a binned image,
 * thresholds that image through OpenCVImageProcessing, detects regions, and maps each large enough
 * region back to a 3D centroid. Both constructors run detection at once and set Centroids and
 * HaveAnyTargetsBeenFound. Afterwards the drawing methods mark points or outlines on the shared
 * raster. Named points also queue a label action that GetBitmap replays on each bitmap it returns,
 * after flipping it vertically. ResetBitmap clears both the raster drawing and the queued label
 * actions.
 */
using OpenCvSharp;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;
using PointsLib.Images.Processing;
using System.Linq;
using MathsLib;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PointsLib.Images.ImageProcessing
{
    public class TargetDetection
    {
        /// <summary>
        /// Maps 3D points to pixel positions and detected regions back to 3D centroids, so it must
        /// stay paired with the processor built from it.
        /// </summary>
        private RatorisedBinnedDoubleImage<I3DIntensityPoint> m_RastorisedImage;

        private OpenCVImageProcessing m_ImageProcessor;

        /// <summary>
        /// Label actions replayed on every GetBitmap result; they draw after the vertical flip, so
        /// the text is not mirrored.
        /// </summary>
        private List<Action<Bitmap>> m_PostBitmapDrawingAction = new List<Action<Bitmap>>();

        public bool HaveAnyTargetsBeenFound { get; private set; }

        /// <summary>
        /// Stays null when DetectTargets reports failure; otherwise it holds one entry per region
        /// whose centroid could be mapped.
        /// </summary>
        public I3DPointSet<I3DCoordinate> Centroids { get; private set; }

        private const string s_TargetLabelFont = "Verdana";

        private const int s_TargetLabelFontSize = 8;

        private const float s_TargetLabelMargin = 2;

        /// <summary>
        /// Uses default TargetDetectionOptions for thresholds, resolution and minimum target size.
        /// </summary>
        public TargetDetection(I3DPointSet<I3DIntensityPoint> points)
        {
            RunTargetDetection(new TargetDetectionOptions(), points);
        }

        public TargetDetection(TargetDetectionOptions properties, I3DPointSet<I3DIntensityPoint> points)
        {
            RunTargetDetection(properties, points);
        }

        public void DrawDetectedCentroidOutlinesOntoRaster(OpenCVColours colour)
        {
            m_ImageProcessor?.Targets.DrawOutlineOfDetectedTargets(colour);
        }

        /// <summary>
        /// An empty set skips the projection and drawing entirely.
        /// </summary>
        public void DrawPointsOntoRaster(I3DPointSet<I3DCoordinate> points, OpenCVColours colour, OpenCVShapes shape)
        {
            if(points.Any())
            {
                I2DPointSet<I2DCoordinate> points_image = m_RastorisedImage.FindPositionInImage(points);
                m_ImageProcessor.DrawPoints(points_image, colour, shape);
            }
        }
        

        /// <summary>
        /// Returns null when the processor yields no bitmap. The queued label actions run again on
        /// every successful call.
        /// </summary>
        public Bitmap GetBitmap()
        {
            if(TryConvertOpenCVImageToBitmap(m_ImageProcessor, out Bitmap image))
            {
                if(m_PostBitmapDrawingAction != null)
                {
                    foreach(var action in m_PostBitmapDrawingAction)
                    {
                        action.Invoke(image);
                    }
                }            
                
                return image;
            }

            return null;
        }

        /// <summary>
        /// Both must be cleared together; otherwise labels from earlier named points would be drawn
        /// onto a raster that no longer shows their markers.
        /// </summary>
        public void ResetBitmap()
        {
            m_PostBitmapDrawingAction = new List<Action<Bitmap>>();
            m_ImageProcessor.ResetRaster();
        }

        /// <summary>
        /// Points whose image position comes back null are skipped. The method fails with an error
        /// only when none of the points land on the raster. The label action captures this call's
        /// list, so its labels persist until ResetBitmap.
        /// </summary>
        public bool DrawNamedPointsOntoRaster(I3DPointSet<I3DNamedMonitoringPoint> points, OpenCVColours colour, OpenCVShapes shape, out string error)
        {
            List<INamed2DPoint> namedPoints = new List<INamed2DPoint>();
            foreach (var point in points)
            {
                I2DCoordinate imagePoint = m_RastorisedImage.FindPositionInImage(point);
                if(imagePoint != null)
                {
                    namedPoints.Add(new Named2DPoint(imagePoint.X, imagePoint.Y, point.Name));
                }
            }            

            if(!namedPoints.Any())
            {
                error = Localisation.ErrorStrings.COULD_NOT_WRITE_SELECTED_TARGETS_TO_RASTER;
                return false;
            }
                

            m_ImageProcessor.DrawPoints(namedPoints.AsI2DPointSet(), colour, shape);
            m_PostBitmapDrawingAction.Add((x) => AddLabelsToImage(namedPoints, x));

            error = String.Empty;
            return true;                                  
        }

        private void RunTargetDetection(TargetDetectionOptions properties, I3DPointSet<I3DIntensityPoint> points)
        {
            // Intensity becomes the pixel value, and the same angular resolution is used for both
            // image axes.
            m_RastorisedImage = new RatorisedBinnedDoubleImage<I3DIntensityPoint>(points, (x) => x.Intensity, properties.Dimensions.AngularResolution, properties.Dimensions.AngularResolution);

            m_ImageProcessor = new OpenCVImageProcessing(m_RastorisedImage)
            {
                LowerIntensityThreshold = properties.LowerIntensityThreshold,
                UpperIntensityThreshold = properties.UpperIntensityThreshold
            };

            //Detect regions in raster.
            if (m_ImageProcessor.DetectTargets())
            {
                // Regions smaller than MinimumNumberOfPixelsPerTarget are discarded. The parallel
                // filter may reorder them, so centroid order is not tied to detection order.
                List<DetectedTarget> regions = m_ImageProcessor.Targets.GetDetectedTargets().AsParallel().Where(x => x.Area >= properties.MinimumNumberOfPixelsPerTarget).ToList();
                Centroids = ProcessDetectedCentroids(regions);
            }
            
            // Covers a failed DetectTargets, where Centroids was never assigned.
            if(Centroids == null)
            {
                HaveAnyTargetsBeenFound = false;
                return;
            }

            HaveAnyTargetsBeenFound = Centroids.Any();
        }

        /// <summary>
        /// The composed matrix, applied to (x, y, 1), maps a point to (2cx − x, 2cy − y), where cx
        /// = Width / 2 and cy = Height / 2 use integer division. Example: height 80 and y 10 give
        /// 70. Math.Sin(PI) is about 1e-16 rather than zero, so tiny cross terms remain.
        /// </summary>
        private RealMatrix Rotate180AroundBitmapCentre(Bitmap targetBitmap)
        {
            // Move bitmap centre to origin
            var translationToOriginTransform = RealMatrix.CreateIdentity(4);
            translationToOriginTransform[0, 2] = (targetBitmap.Width / 2) * -1;
            translationToOriginTransform[1, 2] = (targetBitmap.Height / 2) * -1;

            var rotate180DeltaTransform = RealMatrix.CreateIdentity(4);

            var theta = Math.PI;
            rotate180DeltaTransform[0, 0] = Math.Cos(theta);
            rotate180DeltaTransform[0, 1] = Math.Sin(theta) * -1;
            rotate180DeltaTransform[1, 0] = Math.Sin(theta);
            rotate180DeltaTransform[1, 1] = Math.Cos(theta);

            return translationToOriginTransform.Pseudoinverse() * rotate180DeltaTransform * translationToOriginTransform;
        }

        private void AddLabelsToImage(List<INamed2DPoint> namedPoints, Bitmap targetBitmap)
        {
            // Raster Y coordinates are mapped through this half-turn and X is kept as is, so each
            // label sits next to its point after the vertical flip in GetBitmap.
            var rotationTransform = Rotate180AroundBitmapCentre(targetBitmap);

            using (Graphics graphics = Graphics.FromImage(targetBitmap))
            {
                // Bold label font at size 8, created on each call.
                var targetFont = new Font(s_TargetLabelFont, s_TargetLabelFontSize, FontStyle.Bold);
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                foreach (var namedPoint in namedPoints)
                {
                    var labelSize = graphics.MeasureString(namedPoint.Name, targetFont);
                    var labelLocation = new MathsLib.Vector3d(namedPoint.X,namedPoint.Y, 1).AffineTransformBy(rotationTransform);                

                    // The label starts 4 pixels (twice the margin) right of and below the point,
                    // using the original X and the mapped Y.
                    var labelPoint = new PointF((float)namedPoint.X + 2 * s_TargetLabelMargin, (float)labelLocation.Y + 2 * s_TargetLabelMargin);
                    var labelBackground = new RectangleF(labelPoint.X, labelPoint.Y, labelSize.Width + s_TargetLabelMargin, labelSize.Height + s_TargetLabelMargin);

                    // Shifts a label that would run past the right edge back so it ends exactly
                    // there. Example: width 200, X 190, label width 30 gives a shift of −20, so X
                    // becomes 170. The background moves with it.
                    if (labelPoint.X + labelSize.Width >= targetBitmap.Width)
                    {
                        float xScale = targetBitmap.Width - labelPoint.X - labelSize.Width;
                        labelBackground.X += xScale;
                        labelPoint.X += xScale;
                    }

                    // Same clamp against the bottom edge for Y.
                    if (labelPoint.Y + labelSize.Height >= targetBitmap.Height)
                    {
                        float yScale = targetBitmap.Height - labelPoint.Y - labelSize.Height;
                        labelBackground.Y += yScale;
                        labelPoint.Y += yScale;
                    }

                    // Black background first, so the text drawn next stays readable over the
                    // raster.
                    graphics.FillRectangle(Brushes.Black, labelBackground);
                    graphics.DrawString(namedPoint.Name, targetFont, Brushes.YellowGreen, labelPoint);

                    // Reset any transforms back to original state.
                    graphics.ResetTransform();
                }
            }            
        }

        /// <summary>
        /// Returns false with a null image when the processor has no bitmap. Otherwise it flips the
        /// image vertically in place before returning it.
        /// </summary>
        private bool TryConvertOpenCVImageToBitmap(OpenCVImageProcessing openCVImage, out Bitmap image)
        {
            image = openCVImage.GetBitmap();
            if (image != null)
            {
                image.RotateFlip(RotateFlipType.RotateNoneFlipY);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Regions whose centroid cannot be found in the binned image are skipped. The result may
        /// therefore hold fewer points than there were regions.
        /// </summary>
        private I3DPointSet<I3DCoordinate> ProcessDetectedCentroids( List<DetectedTarget> detectedCentroids)
        {
            var positionsOfCentroids = new List<I3DCoordinate>();
            foreach (var centroid in detectedCentroids)
            {
                // Convert blob results into intensityimage results. 
                if (m_RastorisedImage.FindCentroid(centroid, out I3DCoordinate point))
                {
                    positionsOfCentroids.Add(point);
                }
            }

            return positionsOfCentroids.AsI3DPointSet();
        }
    }
}
