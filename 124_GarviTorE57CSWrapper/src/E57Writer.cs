/*
 * Writes a scan and its images to one E57 file. The WriteE57 overloads all lead to the list form,
 * which builds a callback that writes the scan, reads back that scan's UUID, then writes each
 * image. WriteE57Structure creates the builder, sets sensor metadata, opens the file, runs the
 * callback and closes it. Each step returns false with an error message at the first failure.
 */
using System.Collections.Generic;
using System.IO;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;

namespace GarviTor.E57.CSWrapper
{
    public static class E57Writer
    {
        /// <summary>
        /// Delegate with an out parameter, which Func cannot express; it returns success and hands
        /// back an error message.
        /// </summary>
        public delegate bool E57WriterFunc<T1, T2>(T1 input, out T2 output);

        public static bool WriteE57(string outputDirectory, E57Scan e57Scan,
            Logger logger, out string lastUuid, out string errorMessage, 
            string sensorVendor = "", string sensorModel = "", string sensorSerialNumber = "")
        {
            return WriteE57(outputDirectory, e57Scan, new List<E57Image>(), logger, out lastUuid, out errorMessage, 
                sensorVendor, sensorModel, sensorSerialNumber);
        }

        public static bool WriteE57(string outputDirectory, E57Scan e57Scan, E57Image e57Image,
            Logger logger, out string lastUuid, out string errorMessage,
            string sensorVendor = "", string sensorModel = "", string sensorSerialNumber = "")
        {
            return WriteE57(outputDirectory, e57Scan, new List<E57Image>() { e57Image }, logger, 
                out lastUuid, out errorMessage, 
                sensorVendor, sensorModel, sensorSerialNumber);
        }

        public static bool WriteE57(string outputDirectory, E57Scan e57Scan, IEnumerable<E57Image> e57Images,
            Logger logger, out string lastUuid, out string errorMessage,
            string sensorVendor = "", string sensorModel = "", string sensorSerialNumber = "")
        {
            // lastUuid is set first so it holds a value on every failure path. A separate local is
            // needed because C# lambdas cannot capture out parameters.
            lastUuid = string.Empty;

            var uuid = lastUuid;

            var function = 
                new E57WriterFunc<E57FileBuilderWrapper, string>(
                    (E57FileBuilderWrapper e57Writer, out string errorMsg) =>
                    {
                        if (!e57Writer.Write(e57Scan, out errorMsg))
                        {
                            return false;
                        }

                        if (!e57Writer.GetLastScanUUID(out uuid, out errorMsg))
                        {
                            return false;
                        }

                        // Images follow the scan and its UUID, and image writing stops at the
                        // first failure.
                        foreach (var e57Image in e57Images)
                        {
                            if (!e57Writer.Write(e57Image, out errorMsg))
                            {
                                return false;
                            }
                        }

                        return true;
                    });

            // A null ScanName gives a file named just ".e57" in outputDirectory.
            var filePath = Path.Combine(outputDirectory, e57Scan.ScanName + ".e57");

            if (WriteE57Structure(logger, function, filePath, out errorMessage, 
                sensorVendor, sensorModel, sensorSerialNumber) 
                == false)
            {
                return false;
            }

            // The UUID is handed back only after the file closed successfully; on any failure
            // lastUuid stays empty.
            lastUuid = uuid;

            return true;
        }

        public static bool WriteE57Structure(Logger logger, E57WriterFunc<E57FileBuilderWrapper, string> function,
            string filePath, out string errorMessage,
            string sensorVendor = "", string sensorModel = "", string sensorSerialNumber = "")
        {
            var path = filePath.ReplaceFileExtension("e57");

            // The using block disposes the builder on every return, including the early ones, but
            // CloseWriter runs only when opening and the callback both succeed.
            using (var e57Writer = new E57FileBuilderWrapper(logger))
            {
                e57Writer.SetGlobalSensorMetaData(sensorVendor, sensorModel, sensorSerialNumber);

                if (!e57Writer.OpenWriter(path, out errorMessage))
                {
                    return false;
                }

                if (!function(e57Writer, out errorMessage))
                {
                    return false;
                }

                if (!e57Writer.CloseWriter(out errorMessage))
                {
                    return false;
                }
            }

            // Logged only after the builder is disposed, so a failure at any step produces no
            // completion message.
            logger.Info("Writing E57 file complete: " + path + ".");

            return true;
        }
    }
}
