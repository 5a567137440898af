/*
 * Converts a LAS or LAZ point cloud either into an in-memory point list with its header or into a
 * binary PLY file, optionally with per-point normals. The shared base class has a native wrapper
 * compute normals into a temporary directory beside the input. The derived classes then read that
 * directory alongside the point file and delete it, so each normals run goes create, read, delete.
 * The PLY writer streams points one at a time from laszip and keeps every m_Subsample-th point. It
 * merges normals from several files by the point index each record carries. Failures are reported
 * by returning false with a message.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using laszip.net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace GarviTor.LASZConversionUtilities
{
    namespace Abstracts
    {
        /// <summary>
        /// Holds the settings shared by the conversions and the create/delete pair for the
        /// temporary normals directory; each derived constructor fills only the fields its
        /// conversion uses and leaves the rest at their defaults.
        /// </summary>
        public abstract class LASZToFileConversion
        {
            /// <summary>
            /// Input point file; its folder and name also fix where the temporary normals directory
            /// is created.
            /// </summary>
            protected String m_LaszFile;
            /// <summary>
            /// PLY destination, created or overwritten by the writer.
            /// </summary>
            protected String m_OutputFile;
            /// <summary>
            /// Keeps one point in this many, counting from point 0, so 1 keeps all; zero makes the
            /// PLY writer's division and modulo throw, which its catch reports.
            /// </summary>
            protected UInt32 m_Subsample;
            /// <summary>
            /// Set only by the choice of PLY constructor, and decides whether a normals directory
            /// is made and read.
            /// </summary>
            protected Boolean m_ComputePointNormals;
            /// <summary>
            /// The trajectory file and the three values below are only passed through to the native
            /// normals computation.
            /// </summary>
            protected String m_TrajFile;
            protected Double m_BlockBufferExtent;
            protected UInt32 m_NearestNeighbourCount;
            protected UInt32 m_OctreeBucketSize;

            /// <summary>
            /// Makes a fresh temporary directory beside the input, has the native wrapper write
            /// normals files into it, and hands back its path for the caller to read and later
            /// remove with DeleteNormalsFiles; on false the message is prefixed with the stage that
            /// failed.
            /// </summary>
            protected Boolean CreateNormalsFiles(out String normalsFilesDirectory, out String errorMessage)
            {
                normalsFilesDirectory = null;
                try
                {
                    // For data/scan.laz this gives data/scan-temporary-normals-files; a bare file
                    // name has an empty directory part, so the folder is made in the current
                    // working directory.
                    normalsFilesDirectory = Path.Combine(Path.GetDirectoryName(m_LaszFile),
                                                         Path.GetFileNameWithoutExtension(m_LaszFile) + 
                                                         "-temporary-normals-files");
                    // A leftover directory from an earlier run is removed with its contents first,
                    // so the reader later sees only files from this run; a failed removal returns
                    // its own message instead of the outer one.
                    if (Directory.Exists(normalsFilesDirectory))
                    {
                        try { Directory.Delete(normalsFilesDirectory, true); }
                        catch (Exception ex)
                        {
                            errorMessage = "Error while deleting pre-existing temporary normals files/directory: " + ex.Message;
                            return false; 
                        }
                    }
                    Directory.CreateDirectory(normalsFilesDirectory);
                }
                catch (Exception ex) 
                { 
                    errorMessage = "Error while creating temporary normals file: " + ex.Message;
                    return false;
                }
                // The native call fills errorMessage itself, which is then prefixed on failure; on
                // success errorMessage holds whatever the wrapper returned.
                if (!GarviTor.Spatial.PCL.DllWrapper.ComputeLAZNormalsAndWriteToFiles(
                    m_LaszFile, 
                    normalsFilesDirectory, 
                    m_TrajFile, 
                    m_BlockBufferExtent, 
                    m_NearestNeighbourCount, 
                    m_OctreeBucketSize, 
                    out errorMessage)) 
                { 
                    errorMessage = "Error while calculating point normals: " + errorMessage; 
                    return false; 
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return true;
            }

            /// <summary>
            /// Removes the temporary directory recursively; errorMessage stays null on success.
            /// </summary>
            protected Boolean DeleteNormalsFiles(String normalsFilesDirectory, out String errorMessage)
            {
                errorMessage = null;
                try { Directory.Delete(normalsFilesDirectory, true); }
                catch (Exception ex)
                {
                    errorMessage = "Error while deleting temporary normals files/directory: " + ex.Message;
                    return false;
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Reads a LAS or LAZ file and its computed normals into memory; the constructor leaves
    /// m_OutputFile unset and m_ComputePointNormals false since this path writes no file itself.
    /// </summary>
    public class LASZToE57Conversion : Abstracts.LASZToFileConversion
    {
        public LASZToE57Conversion(String laszFile, UInt32 subsample, String trajFile, Double blockBufferExtent, UInt32 nearestNeighbourCount, UInt32 octreeBucketSize)
        {
            m_LaszFile = laszFile;
            m_Subsample = subsample;
            m_TrajFile = trajFile;
            m_BlockBufferExtent = blockBufferExtent;
            m_NearestNeighbourCount = nearestNeighbourCount;
            m_OctreeBucketSize = octreeBucketSize;
        }

        /// <summary>
        /// Runs create, read and delete in that order and stops at the first failure; the read must
        /// come before the delete, since LASZFileReadWrite reads the normals directory that the
        /// delete removes.
        /// </summary>
        public Boolean ComputeLAZNormalsAndReadLAZFile(out List<PointCloudPoint> points, out laszip_header header, out String errorMessage)
        {
            // Points and header stay null if the normals step fails.
            points = null; header = null;
            if (!this.CreateNormalsFiles(out String normalsFilesDirectory, out errorMessage)) { return false; }
            // errorMessage enters by ref carrying the value left by the create step.
            if (!(LASZFileReadWrite.ReadLASZFileAndNormalsFiles(m_LaszFile, m_Subsample, normalsFilesDirectory, ref points, ref header, ref errorMessage))) { return false; }
            // A failed delete returns false even though points and header are already filled.
            if (!this.DeleteNormalsFiles(normalsFilesDirectory, out errorMessage)) { return false; }
            return true;
        }
    }

    /// <summary>
    /// Writes a binary PLY file from a LAS or LAZ file; the constructor used decides whether normal
    /// columns are included.
    /// </summary>
    public class LASZToPLYConversion : Abstracts.LASZToFileConversion
    {
        /// <summary>
        /// Constructor for output without normals; the native parameters keep their defaults and
        /// are never read.
        /// </summary>
        public LASZToPLYConversion(String laszFile, String plyFile, UInt32 subsample)
        {
            m_ComputePointNormals = false;
            m_LaszFile = laszFile;
            m_OutputFile = plyFile;
            m_Subsample = subsample;
        }

        /// <summary>
        /// Constructor for output with normals; the extra values reach the native computation
        /// through CreateNormalsFiles.
        /// </summary>
        public LASZToPLYConversion(String laszFile, String plyFile, UInt32 subsample, String trajFile, Double blockBufferExtent, UInt32 nearestNeighbourCount, UInt32 octreeBucketSize)
        {
            m_ComputePointNormals = true;
            m_LaszFile = laszFile;
            m_OutputFile = plyFile;
            m_Subsample = subsample;
            m_TrajFile = trajFile;
            m_BlockBufferExtent = blockBufferExtent;
            m_NearestNeighbourCount = nearestNeighbourCount;
            m_OctreeBucketSize = octreeBucketSize;
        }

        /// <summary>
        /// With normals the temporary directory is created, consumed by ReadLAZWritePLY and
        /// removed; without, ReadLAZWritePLY gets null and writes the shorter vertex layout.
        /// </summary>
        public Boolean CreatePLYFromLASZ(out String errorMessage)
        {
            if (m_ComputePointNormals)
            {
                if (!this.CreateNormalsFiles(out String tempNormalsFiles, out errorMessage)) { return false; }
                if (!this.ReadLAZWritePLY(tempNormalsFiles, out errorMessage)) { return false; }
                // A failed delete returns false even though the PLY file is already complete.
                if (!this.DeleteNormalsFiles(tempNormalsFiles, out errorMessage)) { return false; }
            }
            else if (!this.ReadLAZWritePLY(null, out errorMessage)) { return false; }
            return true;
        }

        /// <summary>
        /// Streams points from laszip and writes a PLY header followed by one fixed-width binary
        /// record per kept point; a null or empty directory selects the layout without normals, and
        /// any exception is caught and returned as a prefixed message.
        /// </summary>
        private Boolean ReadLAZWritePLY(String normalsFilesDirectory, out String errorMessage)
        {
            errorMessage = null;
            try
            {
                laszip_dll laszReader = new laszip_dll();
                using (FileStream laszStream = new FileStream(m_LaszFile, FileMode.Open))
                {
                    // The check is case-sensitive: only a name ending in lowercase .laz is treated
                    // as compressed.
                    Boolean isCompressed = m_LaszFile.EndsWith(".laz");
                    laszReader.laszip_open_reader(laszStream, ref isCompressed, false);
                    laszip_header laszHeader = laszReader.header;
                    // Every point up to this count is read in file order, kept or not, and the
                    // count also sets the header's vertex total.
                    Int32 numberOfPoints = (Int32)LASZFileReadWrite.GetNumberOfPoints(laszHeader);
                    using (BinaryWriter writer = new BinaryWriter(new FileStream(m_OutputFile, FileMode.Create)))
                    {
                        if (!String.IsNullOrEmpty(normalsFilesDirectory))
                        {
                            // Each normals file is read as records of an Int32 point index
                            // followed by three doubles; the three lists run in parallel, one
                            // entry per file, and readerBufferIndices holds the point index of
                            // each file's next unread record.
                            List<BinaryReader> normalsFileStreams = new List<BinaryReader>();
                            List<Int64> normalsFileLengths = new List<Int64>();
                            List<Int32> readerBufferIndices = new List<Int32>();
                            // The order GetFiles returns is not relied on, because the current
                            // file is always picked by the indices it holds.
                            foreach (FileInfo file in new DirectoryInfo(normalsFilesDirectory).GetFiles())
                            {
                                normalsFileStreams.Add(new BinaryReader(new FileStream(file.FullName, FileMode.Open)));
                                // Lengths are kept so the end of a file can be found by comparing
                                // stream position, as records carry no count.
                                normalsFileLengths.Add(normalsFileStreams.Last().BaseStream.Length);
                                readerBufferIndices.Add(normalsFileStreams.Last().ReadInt32());
                            }
                            // Index1 is the file holding the record for the current point, found
                            // as the one whose first index is 0; index2 is the other file with the
                            // lowest next index, which takes over once the point index reaches
                            // that value.
                            Int32 normalFileWithLowestBufferIndex1 = -1;
                            Int32 normalFileWithLowestBufferIndex2;
                            // For starting indices 0, 7 and 3, index1 becomes 0 and index2 starts
                            // at 1, then moves to 2 because 3 is below 7; the file holding 0 is
                            // skipped so it is never its own successor.
                            if (readerBufferIndices[0] == 0) normalFileWithLowestBufferIndex2 = 1;
                            else normalFileWithLowestBufferIndex2 = 0;
                            for (Int32 readerBufferIndexIndex = 0; readerBufferIndexIndex < readerBufferIndices.Count; readerBufferIndexIndex++)
                            {
                                if (readerBufferIndices[readerBufferIndexIndex] == 0) { normalFileWithLowestBufferIndex1 = readerBufferIndexIndex; continue; }
                                if (readerBufferIndices[readerBufferIndexIndex] < readerBufferIndices[normalFileWithLowestBufferIndex2]) { normalFileWithLowestBufferIndex2 = readerBufferIndexIndex; continue; }
                            }

                            // The header's property order and types must match the Write calls
                            // below field for field; BinaryWriter writes little-endian, matching
                            // the declared format, and no faces follow the vertices.
                            writer.Write(Encoding.ASCII.GetBytes(
                                "ply\nformat binary_little_endian 1.0\n" +
                                $"element vertex {((Int64)numberOfPoints + m_Subsample - 1) / m_Subsample}\n" +
                                "property double x\nproperty double y\nproperty double z\nproperty ushort intensity\n" +
                                "property ushort source_id\nproperty uchar user_data\nproperty double gps_time\n" +
                                "property ushort red\nproperty ushort green\nproperty ushort blue\nproperty ushort alpha\n" +
                                "property double nx\nproperty double ny\nproperty double nz\nproperty uchar classification\n" +
                                "element face 0\nproperty list uchar int vertex_indices\nend_header\n"));

                            // Normals are read for every point, including those dropped by
                            // subsampling, so that each stream stays aligned with the point order.
                            // With 10 points and a subsample of 3, points 0, 3, 6 and 9 are
                            // written and the header says 4.
                            for (Int32 pointIndex = 0; pointIndex < numberOfPoints; pointIndex++)
                            {
                                // laszip advances one point per call, so this read must happen on
                                // every pass for point and normal to stay at the same index.
                                laszReader.laszip_read_point();
                                PointCloudPoint point = LasLazUtilities.FromLazPoint(laszReader.point, laszHeader);
                                // Consumes the three doubles of the current record from the file
                                // whose next index matched this point.
                                Double normalX = normalsFileStreams[normalFileWithLowestBufferIndex1].ReadDouble();
                                Double normalY = normalsFileStreams[normalFileWithLowestBufferIndex1].ReadDouble();
                                Double normalZ = normalsFileStreams[normalFileWithLowestBufferIndex1].ReadDouble();
                                // Kept points are those whose index is a multiple of m_Subsample.
                                if (pointIndex % m_Subsample == 0)
                                {
                                    writer.Write(point.X);
                                    writer.Write(point.Y);
                                    writer.Write(point.Z);
                                    writer.Write(point.Intensity);
                                    writer.Write(point.SourceID);
                                    writer.Write(point.UserData);
                                    writer.Write(point.GpsTime);
                                    writer.Write(point.RGB[0]);
                                    writer.Write(point.RGB[1]);
                                    writer.Write(point.RGB[2]);
                                    writer.Write(point.RGB.Length > 3 ? point.RGB[3] : (UInt16)0); // the fourth LAS colour channel; read points carry three
                                    writer.Write(normalX);
                                    writer.Write(normalY);
                                    writer.Write(normalZ);
                                    writer.Write(point.Classification);
                                }

                                // After the record, an exhausted file is closed; otherwise the
                                // point index of its next record is read ahead.
                                if (normalsFileStreams[normalFileWithLowestBufferIndex1].BaseStream.Position == normalsFileLengths[normalFileWithLowestBufferIndex1])
                                {
                                    normalsFileStreams[normalFileWithLowestBufferIndex1].Close();
                                    readerBufferIndices[normalFileWithLowestBufferIndex1] = numberOfPoints; // just needs to be larger than all others
                                }
                                else readerBufferIndices[normalFileWithLowestBufferIndex1] = normalsFileStreams[normalFileWithLowestBufferIndex1].ReadInt32();
                                // The waiting file takes over when the next point to read is its
                                // next index, and a new waiting file is then chosen. Example: A
                                // holds points 0, 1, 2 and B holds 3, 4; after point 2, A is
                                // closed at 5 and B's 3 equals 2 + 1, so B becomes current and A
                                // waits. On the last point the exhausted file's value equals
                                // pointIndex + 1, causing one more handover that the loop ends
                                // before using.
                                if (pointIndex + 1 == readerBufferIndices[normalFileWithLowestBufferIndex2])
                                {
                                    normalFileWithLowestBufferIndex1 = normalFileWithLowestBufferIndex2;
                                    if (normalFileWithLowestBufferIndex1 == 0) normalFileWithLowestBufferIndex2 = 1;
                                    else normalFileWithLowestBufferIndex2 = 0;
                                    // The current file is excluded so it cannot be its own
                                    // successor; with strict less-than, ties keep the present
                                    // candidate.
                                    for (Int32 normalsFileIndex = 0; normalsFileIndex < readerBufferIndices.Count; normalsFileIndex++)
                                        if (normalsFileIndex != normalFileWithLowestBufferIndex1
                                            && readerBufferIndices[normalsFileIndex] < readerBufferIndices[normalFileWithLowestBufferIndex2])
                                        {
                                            normalFileWithLowestBufferIndex2 = normalsFileIndex;
                                        }
                                }
                            }
                        }
                        else
                        {
                            // Same header without the nx, ny and nz properties; the writes below
                            // follow this shorter order.
                            writer.Write(Encoding.ASCII.GetBytes(
                            "ply\nformat binary_little_endian 1.0\n" +
                            $"element vertex {((Int64)numberOfPoints + m_Subsample - 1) / m_Subsample}\n" +
                            "property double x\nproperty double y\nproperty double z\nproperty ushort intensity\n" +
                            "property ushort source_id\nproperty uchar user_data\nproperty double gps_time\n" +
                            "property ushort red\nproperty ushort green\nproperty ushort blue\nproperty ushort alpha\n" +
                            "property uchar classification\nelement face 0\nproperty list uchar int vertex_indices\nend_header\n"));

                            // Here a point is converted only when kept, though laszip still reads
                            // every point to advance.
                            for (Int32 pointIndex = 0; pointIndex < numberOfPoints; pointIndex++)
                            {
                                laszReader.laszip_read_point();
                                if (pointIndex % m_Subsample == 0)
                                {
                                    _ = laszReader.point;
                                    PointCloudPoint point = LasLazUtilities.FromLazPoint(laszReader.point, laszHeader);
                                    writer.Write(point.X);
                                    writer.Write(point.Y);
                                    writer.Write(point.Z);
                                    writer.Write(point.Intensity);
                                    writer.Write(point.SourceID);
                                    writer.Write(point.UserData);
                                    writer.Write(point.GpsTime);
                                    writer.Write(point.RGB[0]);
                                    writer.Write(point.RGB[1]);
                                    writer.Write(point.RGB[2]);
                                    writer.Write(point.RGB.Length > 3 ? point.RGB[3] : (UInt16)0); // the fourth LAS colour channel; read points carry three
                                    writer.Write(point.Classification);
                                }
                            }
                        }
                    }
                }
                laszReader.laszip_close_reader();
            }
            catch (Exception ex)
            {
                // Errors from opening, reading, writing or the normals merge all end here under
                // one prefix, and a partly written PLY file stays on disk.
                errorMessage = "LASZ file read/PLY write error: " + ex.Message;
                return false;
            }
            return true;
        }
    }
}
