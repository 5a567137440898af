/*
 * Wraps a filled ColourAccumulator so callers can read colours back by point index.
 * ColouriseOriginalPointCloud walks a caller's point list and treats list position i as
 * accumulator index i, so the list must be in the same order as the X/Y/Z arrays used for
 * colouring. It writes each point's RGB, then either drops uncoloured points or gives them the
 * shared uncoloured colour, and replaces the caller's list with the result. RetrieveRGB does the
 * same lookup for one index.
 */
using System;
using System.Collections.Generic;
using Colourisation.ColourAccumulators;
using GarviTor.General.Extensions;
using GarviTor.Spatial;

namespace Colourisation.Colouriser
{
    public class ColouriserResults
    {
        private ColourAccumulator m_ColourAccumulator;
        /// <summary>
        /// One array instance is handed to every uncoloured point and every RetrieveRGB miss.
        /// </summary>
        private readonly ushort[] s_UncolouredColour = new ushort[3];

        public ColouriserResults(ColourAccumulator colourAccumulator)
        {
            m_ColourAccumulator = colourAccumulator;
        }

        public int PointCount => m_ColourAccumulator.PointCount;

        public bool ColouriseOriginalPointCloud(bool removeUncolouredPoints, 
            ref List<PointCloudPoint> colourisedPoints, out string errorMessage,
            Action<string> onProgressUpdate = null)
        {
            var startTime = DateTime.Now;
            onProgressUpdate?.Invoke("Applying colour to the original point cloud...");

            // Fails before touching the list when no point received any colour.
            if (!m_ColourAccumulator.AreAnyPointsColoured())
            {
                errorMessage = "Failed to colour any points";
                return false;
            }

            var colourisedAndClippedList = new List<PointCloudPoint>();

            // List position doubles as the accumulator index.
            for (int i = 0; i < colourisedPoints.Count; i++)
            {
                var point = colourisedPoints[i];

                if (!m_ColourAccumulator.RetrieveRGB(i, out var rgb))
                {
                    // Dropping uncoloured points shifts later list positions, so the returned list
                    // no longer lines up with accumulator indices.
                    if (removeUncolouredPoints)
                    {
                        continue;
                    }
                    
                    point.RGB = s_UncolouredColour;
                }
                else
                {
                    point.RGB = rgb;
                }
                
                colourisedAndClippedList.Add(point);
            }

            // The caller's reference now points at a new list.
            colourisedPoints = colourisedAndClippedList;
            onProgressUpdate?.Invoke(
                $"Applying colour to the original point cloud complete. {startTime.FormatProcessingTime("Elapsed time")}");
            
            errorMessage = string.Empty;
            return true;
        }
        
        /// <summary>
        /// Returns the accumulated colour, or the shared uncoloured array when the point has none.
        /// </summary>
        public ushort[] RetrieveRGB(int index)
        {
            if (!m_ColourAccumulator.RetrieveRGB(index, out var result))
            {
                result = s_UncolouredColour;
            }
            
            return result;
        }

        public int[] RetrieveIndicesOfColouredPoints() => m_ColourAccumulator.RetrieveIndicesForColouredPoints();

        public int CountOfColouredPoints() => m_ColourAccumulator.CountOfColouredPoints();
    }
}
