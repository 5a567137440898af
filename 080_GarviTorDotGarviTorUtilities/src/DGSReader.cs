/*
 * Works out which scanner produced a .garvitor file by querying its SQLite tables directly.
 * GetScannerType reads the capabilities table and matches the codec string against known prefixes.
 * It also notes whether a zrt_version row exists. For the plain revo codec, it calls
 * DoesRevoHaveCamera, which counts two named entries in the fs table, and refines the type from
 * the ZRT and camera answers.
 */
using System;
using System.Data.SQLite;
using GarviTor.Types;

namespace GarviTor.DotGarviTorUtilities
{
    public static class DGSReader
    {
        /// <summary>
        /// "revo3hesai", "revo2" and "revo" all share the "revo" prefix, so the StartsWith checks
        /// below must test the longer prefixes before s_RevoCodec. Otherwise, a codec such as
        /// "revo2…" would be classed as Revo.
        /// </summary>
        private static readonly string s_OrbisCodec     = "revo3hesai";
        private static readonly string s_HorizonCodec   = "revo2";
        private static readonly string s_RevoCodec      = "revo";
        private static readonly string s_OusterCodec    = "ouster";


        public static bool GetScannerType(string dotGarviTorFilePath, out ScannerType scannerType, out string errorMessage)
        {
            scannerType = ScannerType.None;
            errorMessage = "";

            try
            {
                // The file path is concatenated straight into the connection string, and each call
                // opens its own connection.
                using(SQLiteConnection sqliteConnection = new SQLiteConnection("Data Source=" + dotGarviTorFilePath))
                {
                    sqliteConnection.Open();

                    SQLiteCommand command = sqliteConnection.CreateCommand();
                    command.CommandText = @"
                        SELECT capability, data
                        FROM capabilities
                    ";


                    using(SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Remains null unless a zrt_version row is read; only the row's presence
                        // matters, not its value.
                        bool? haveZRT = null;

                        while(reader.Read())
                        {
                            // Only the "ralnebex_codec" and "zrt_version" rows in capabilities matter
                            // here; every other capability row is skipped.
                            if(reader.GetString(0) == "ralnebex_codec")
                            {
                                string codec = reader.GetString(1);

                                if (codec.StartsWith(s_OrbisCodec))
                                {
                                    scannerType = ScannerType.Orbis;
                                    return true;
                                }
                                else if (codec.StartsWith(s_HorizonCodec))
                                {
                                    scannerType = ScannerType.Horizon;
                                    return true;
                                }
                                else if (codec.StartsWith(s_OusterCodec))
                                {
                                    scannerType = ScannerType.Ouster;
                                    return true;
                                }
                                else if (codec.StartsWith(s_RevoCodec))
                                {
                                    // The loop keeps reading after a revo match instead of
                                    // returning, so that a zrt_version row later in the table is
                                    // still seen.
                                    scannerType |= ScannerType.Revo;
                                }
                            }
                            else if(reader.GetString(0) == "zrt_version")   // zrt_version is not present in datasets collected by fusion version 0.13 and older
                            {
                                haveZRT = true;
                            }
                        }

                        if(scannerType == ScannerType.Revo)
                        {
                            // This opens a second connection and discards any error text; a null
                            // result (exception) is handled the same as no camera.
                            bool? haveCamera = DoesRevoHaveCamera(dotGarviTorFilePath, out _);

                            // ZRT with a camera gives ScoutZRT, and ZRT without one gives
                            // ScanNetZRT. A camera without ZRT gives Scout, and neither leaves the
                            // type as Revo.
                            if(haveZRT != null && (bool)haveZRT)
                            {
                                if (haveCamera != null && (bool)haveCamera)
                                {
                                    scannerType = ScannerType.ScoutZRT;
                                }
                                else
                                {
                                    scannerType = ScannerType.ScanNetZRT;
                                }
                            }
                            else  if (haveCamera != null && (bool)haveCamera)
                            {
                                scannerType = ScannerType.Scout;
                            }

                            return true;
                        }
                    }
                }

                // Reached when no ralnebex_codec row matched any known prefix, including when the
                // capabilities table has no rows.
                errorMessage = "Cannot determine scanner type from .garvitor file.";
                return false;
            }
            catch( Exception ex )
            {
                // Covers failures such as an unopenable file or a missing capabilities table;
                // scannerType is then whatever was set before the exception.
                errorMessage = "Exception trying to determine scanner type:  " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true or false from the count, or null when the query throws, with the reason in
        /// errorMessage.
        /// </summary>
        public static bool? DoesRevoHaveCamera( string dotGarviTorFilePath, out string errorMessage )
        {
            try
            {
                using( SQLiteConnection sqliteConnection = new SQLiteConnection( "Data Source=" + dotGarviTorFilePath ) )
                {
                    sqliteConnection.Open();

                    var command = sqliteConnection.CreateCommand();
                    command.CommandText = @"
                         SELECT count(*) 
                         FROM fs 
                         WHERE name in ('results_state_timing_info', 'revo_camera_imu_v2')
                    ";

                    // if 2 results returned, then both files available
                    
                    errorMessage = "";
                    // count(*) counts matching rows, so only a count of exactly 2 gives true; 0, 1
                    // or more than 2 rows give false.
                    return ( (long) command.ExecuteScalar() == 2 );
                }
            }
            catch( Exception ex )
            {
                errorMessage = "Exception trying to determine if a camera was used:  " + ex.Message;
                return null;
            }
        }
    }
}
