/*
 * Wraps an OpenCV connected-components labelling of an image as a list of detected targets. Label
 * 0 is the background, so each blob loop here skips the first blob entry. Pixel lists for every
 * label are gathered in one scan of the label grid and paired with the blobs by label number.
 * Outlines are drawn directly onto the image the wrapper was built with.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// One target: its centroid, every pixel carrying its label and its bounding-box size.
    /// </summary>
    public class DetectedTarget
    {
        public PointXY Centroid { get; private set; }
        public List<PointXY> AllDetectedPoints { get; private set; }
        public int Height { get; private set; }
        public int Width { get; private set; }
        public int Area { get; private set; }

        public DetectedTarget(PointXY centroid, List<PointXY> detectedPoints, int height, int width)
        {
            Centroid = centroid;
            AllDetectedPoints = detectedPoints;
            Height = height;
            Width = width;
            // Area counts labelled pixels, not Width × Height; a 10×10 box holding a 36-pixel ring
            // has an Area of 36.
            Area = detectedPoints.Count();
        }
    }

    public class DetectedTargets
    {
        private Mat m_referenceImage;
        private ConnectedComponents m_DetectedTargets;

        /// <summary>
        /// Number of leading blobs to skip, which is the single background entry.
        /// </summary>
        private const int s_SkipFrame = 1;

        public int Count { get; private set; }
        /// <summary>
        /// LabelCount includes the background, so Count is the number of real targets. Note that a
        /// single target counts as detected here.
        /// </summary>
        public bool AreTargetsDetected => Count > 0;

        public DetectedTargets(ref Mat image, ConnectedComponents detectedTargets)
        {
            // The Mat is kept by reference, so drawing changes the caller's image.
            m_referenceImage = image;
            m_DetectedTargets = detectedTargets;
            Count = detectedTargets.LabelCount - 1;
        }

        /// <summary>
        /// Draws each target's bounding rectangle into the stored image.
        /// </summary>
        public void DrawOutlineOfDetectedTargets(OpenCVColours colour = OpenCVColours.Red)
        {
            foreach (var blob in m_DetectedTargets.Blobs.Skip(s_SkipFrame))
            {
                m_referenceImage.Rectangle(blob.Rect, OpenCVSharedMethods.ConvertToInternalOpenCVColourType(colour));
            }
        }

        public List<DetectedTarget> GetDetectedTargets()
        {
            var result = new List<DetectedTarget>();
            var allDectedPoints = GetAllDetectedPoints();
            // Starts at 1 because slot 0 of the pixel lists is the background; the k-th blob after
            // the skip is paired with the pixels of label k.
            int index = 1;
            foreach (var blob in m_DetectedTargets.Blobs.Skip(s_SkipFrame))
            {
                result.Add(new DetectedTarget(OpenCVSharedMethods.ConvertToPointXY(blob.Centroid), allDectedPoints[index++], blob.Height, blob.Width));
            }
            return result;
        }

        public List<PointXY> GetCentroids()
        {
            var result = new List<PointXY>();
            foreach (var blob in m_DetectedTargets.Blobs.Skip(1))
            {
                result.Add(OpenCVSharedMethods.ConvertToPointXY(blob.Centroid));
            }
            return result;
        }

        private List<PointXY>[] GetAllDetectedPoints()
        {
            // One list per label, background slot included, so label values index the array
            // directly; slot 0 stays empty because only labels above 0 are added.
            var detectedPoints = new List<PointXY>[m_DetectedTargets.LabelCount];
            for (int i = 0; i < detectedPoints.Length; i++)
            {
                detectedPoints[i] = new List<PointXY>();
            }

            // With no targets, the lists stay empty and the labels are not scanned.
            if( AreTargetsDetected)
            {
                int height = m_DetectedTargets.Labels.GetLength(0);
                int width = m_DetectedTargets.Labels.GetLength(1);
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        if (m_DetectedTargets.Labels[i, j] > 0)
                        {
                            // Row i becomes y and column j becomes x.
                            detectedPoints[m_DetectedTargets.Labels[i, j]].Add(OpenCVSharedMethods.ConvertToPointXY(j, i));
                        }
                    }
                }           
            }
            return detectedPoints;
        }
    }
}
