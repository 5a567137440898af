/*
 * Contract for raw scan files waiting to be processed. It registers them by name and filename and
 * lists them. It loads one as a point set of monitorable points, given red, green and blue byte
 * values.
 */
using PointsLib;
using PointsLib.Monitoring;
using System.Collections.Generic;

namespace DataModel
{
    public interface IRawDataAcqusition
    {
        string UnprocessedDataDirectory { get; } 
        string ProcessedDataDirectory { get; }
        IReadOnlyList<IDataMetaData> UnprocessedData { get; }

        IDataMetaData AddUnprocessedData(string name, string filename);
        I3DPointSet<IMonitorable> LoadUnprocessedData(IDataMetaData file_metadata, byte red, byte green, byte blue);
    }
}
