using IxMilia.Dxf;
using IxMilia.Dxf.Entities;
using MathsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.FileTypes.DXF
{
    /// <summary>
    /// Represents a DXF line file object that deals with reading and writing a DXF file that has many lines under different layers.
    /// </summary>
    public class DXFLineFile
    {
        #region Statics

        private const string s_Extension = ".dxf";

        /// <summary>
        /// The current extension that the object expects to handle.
        /// </summary>
        public static string Extension => s_Extension;

        #endregion

        #region Properties
        /// <summary>
        /// Gets a collection of named lines that the file currently holds
        /// </summary>
        public IEnumerable<string> LinesInFile => m_PolyLineEntities.Select(x => x.Layer);

        #endregion

        /// <summary>
        /// The DXF file to manipulate
        /// </summary>
        private DxfFile m_DxfFile = new DxfFile();
        /// <summary>
        /// References to only the polyline entities stored in the DXF file
        /// </summary>
        private List<DxfEntity> m_PolyLineEntities = new List<DxfEntity>();

        /// <summary>
        /// The path of the object to save to
        /// </summary>
        private string m_Path = string.Empty;

        /// <summary>
        /// Loads a file at the give path
        /// </summary>
        /// <param name="path">The valid path to the DXF file</param>
        public DXFLineFile(string path)
        {
            m_Path = path;

            // A missing path leaves an empty drawing, so a later Save creates the file at that
            // path.
            if (System.IO.File.Exists(path))
            {
                m_DxfFile = DxfFile.Load(path);
                // Only polyline and lightweight polyline entities are tracked; the other entities
                // stay in the drawing and are kept on save.
                m_PolyLineEntities = m_DxfFile.Entities.Where(x => x is DxfPolyline || x is DxfLwPolyline).ToList();
            }
        }

        /// <summary>
        /// A blank work space can be created
        /// </summary>
        public DXFLineFile() { }

        #region Read Methods
      
        /// <summary>
        /// Attempts to find a specific named line in the currently loaded file
        /// </summary>
        /// <param name="name">The name of the line at the Layer level</param>
        /// <returns>A loaded I3DPointSet or null if it was not found.</returns>
        public I3DPointSet<I3DCoordinate> GetLine(string name)
        {
            if (!LinesInFile.Contains(name))
            {
                return null;
            }

            // When more than one polyline shares this layer name, the first one is returned.
            DxfEntity polyLineEntity = m_PolyLineEntities.First(x => x.Layer == name);

            return ConvertPolyLineEntityToI3DPointSet(polyLineEntity);
        }

        /// <summary>
        /// Attempts to find a specific named line in the currently loaded file
        /// </summary>
        /// <param name="index">The index as they appear sequential to their specification in the file</param>
        /// <returns>A loaded I3DPointSet or null if it was not found.</returns>
        public I3DPointSet<I3DCoordinate> GetLine(int index)
        {
            // The index counts tracked polylines only, in load order followed by added order.
            if (index < 0 || index >= LinesInFile.Count())
            {
                return null;
            }
            DxfEntity polyLineEntity = m_PolyLineEntities[index];
            return ConvertPolyLineEntityToI3DPointSet(polyLineEntity);
        }
        #endregion
        #region Write Methods
        /// <summary>
        /// Writes out the line to the currently held file
        /// </summary>
        /// <param name="line">The collection of points to write out</param>
        /// <param name="closeLoop">If the first and last points should be connected</param>
        public void AddLine(IEnumerable<I3DCoordinate> line, bool closeLoop)
        {
            // Lines added without a name go on the layer with the empty name, so name lookup of
            // several unnamed lines returns only the first of them.
            AddLine(line, string.Empty, closeLoop);
        }
        /// <summary>
        /// Writes out the line to the currently held file
        /// </summary>
        /// <param name="line">The collection of points to write out</param>
        /// <param name="name">The name to use for the layer</param>
        /// <param name="closeLoop">If the first and last points should be connected</param>
        public void AddLine(IEnumerable<I3DCoordinate> line, string name, bool closeLoop)
        {
            if (line.Count() < 2)
            {
                throw new ArgumentException("Parameter line must have at least 2 points.");
            }
            // Enumerating once for Count and again here means a single-pass sequence will arrive
            // empty at this step.
            var verticies = new List<DxfVertex>(line.Select(x => new DxfVertex(new DxfPoint(x.X, x.Y, x.Z))));

            if (closeLoop)
            {
                // Closing the loop repeats the first vertex object at the end rather than setting
                // the polyline closed flag.
                verticies.Add(verticies[0]);
            }

            DxfPolyline polyLine = new DxfPolyline(verticies)
            {
                Layer = name
            };

            m_DxfFile.Entities.Add(polyLine);
            // The new line is added to the tracking list as well, so it can be looked up before
            // the file is saved.
            m_PolyLineEntities.Add(polyLine);
        }

        /// <summary>
        /// Adds a new line to an already loaded file - DO NOT RELOAD THE FILE BEFORE SAVING.
        /// </summary>
        /// <param name="line">The collection of M3D compliant points as well as a name tag used to refer to them later</param>
        /// <param name="name">The tag to store then under, a good practice is to number them sequentially</param>
        /// <param name="closeLoop">Should the final and initial point be connected</param>
        public void AddLine(IEnumerable<PointDbXYZ> line, string name, bool closeLoop)
        {
            AddLine(line.Select(x => new PointXYZ(x.X,x.Y,x.Z)), name, closeLoop);
        }

        /// <summary>
        /// Writes out the DXF file currently held by the object (either loaded or created)
        /// </summary>
        public void Save()
        {
            m_DxfFile.Save(m_Path, true);
        }

        /// <summary>
        /// Writes out the DXF file currently held by the object (either loaded or created)
        /// </summary>
        /// <param name="path">The new path to save the file to.</param>
        public void Save(string path)
        {
            m_DxfFile.Save(path, true);
            m_Path = path;
        }

        #endregion

        #region Utility Methods

        private I3DPointSet<I3DCoordinate> ConvertPolyLineEntityToI3DPointSet(DxfEntity polyLineEntity)
        {
            if (polyLineEntity is DxfPolyline)
            {
                return ConvertDxfPolylineToI3DPointSet((DxfPolyline)polyLineEntity);
            }
            else if (polyLineEntity is DxfLwPolyline)
            {
                return ConvertDxfPolylineToI3DPointSet((DxfLwPolyline)polyLineEntity);
            }
            throw new ArgumentException("Selected entity is not a valid DXF Polyline or LwPolyline");
        }

        private I3DPointSet<I3DCoordinate> ConvertDxfPolylineToI3DPointSet(DxfLwPolyline polyline)
        {
            // Lightweight polylines are 2D, so every point takes its Z from the entity's
            // elevation.
            return polyline.Vertices.Select(point => new PointXYZ(point.X, point.Y, polyline.Elevation)).AsI3DPointSet();
        }

        private I3DPointSet<I3DCoordinate> ConvertDxfPolylineToI3DPointSet(DxfPolyline polyline)
        {
            return polyline.Vertices.Select(point => new PointXYZ(point.Location.X, point.Location.Y, point.Location.Z)).AsI3DPointSet();
        }
        #endregion
    }
}
