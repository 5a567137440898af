/*
 * Keeps a table of user GUIDs and their UserLevels in a text file under the machine-wide
 * application data folder, one line per user holding the GUID and the level name separated by a
 * space. Each overload without a dictionary reads the whole file, passes the table to the matching
 * dictionary overload, and writes the table back only when that overload reports a change. The
 * dictionary overloads only edit memory, so a caller can apply several changes to one table and
 * save it once with WriteUserLevelAssignments.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;

namespace UtilitiesLib.Authentication
{
    public static class UserLevelManager
    {

        /// <summary>
        /// These four fields are public and writable, and the path properties below rebuild the
        /// path on every access, so changing any of them redirects the next read or write.
        /// </summary>
        public static string UserLevelFileExtension = ".csv";
        public static string UserLevelFileName = "UserLevelAssignment";
        public static string CompanyFolderName = Utilities.ProductTerminologies.CompanyShortName;
        public static string SettingsFolder = Utilities.ProductTerminologies.SoftwareName;

        private static string SettingsPath =>
            Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData), CompanyFolderName, SettingsFolder);

        private static string s_SettingsFilePath
            => Path.Combine(SettingsPath, UserLevelFileName + UserLevelFileExtension);

        /// <summary>
        /// Serialises file access within this process; each read and each write takes it
        /// separately, so a read followed by a write is two separate locked steps.
        /// </summary>
        private static object m_FileLock = new object();

        public static UserLevels GetUserLevelByGuid(Guid userGuid)
        {
            return GetUserLevelByGuid(userGuid, ReadGuidUserLevelAssignments());
        }

        public static UserLevels GetUserLevelByGuid(Guid userGuid, Dictionary<Guid, UserLevels> userCollection)
        {
            var result = UserLevels.Invalid;
            userCollection.TryGetValue(userGuid, out result);
            return result;
        }

        public static bool ModifyUserLevel(Guid userGuid, UserLevels newUserLevel)
        {
            var userCollection = ReadGuidUserLevelAssignments();
            if (ModifyUserLevel(userGuid, newUserLevel, userCollection))
            {
                WriteUserLevelAssignments(userCollection);
                return true;
            }

            return false;
        }

        public static bool ModifyUserLevel(Guid userGuid, UserLevels newUserLevel, Dictionary<Guid, UserLevels> userCollection)
        {
            var result = UserLevels.Invalid;
            // Only an existing entry is changed; an unknown GUID leaves the table untouched and
            // returns false, so the file-writing overload writes nothing.
            if(userCollection.TryGetValue(userGuid, out result))
            {
                userCollection[userGuid] = newUserLevel;
                return true;
            }

            return false;
        }

        public static bool AddUser(Guid userGuid, UserLevels userLevel)
        {
            var userCollection = ReadGuidUserLevelAssignments();
            if (AddUser(userGuid, userLevel, userCollection))
            {
                WriteUserLevelAssignments(userCollection);
                return true;
            }

            return false;
        }

        public static bool AddUser(Guid userGuid, UserLevels userLevel, Dictionary<Guid, UserLevels> userCollection)
        {
            // Guid.Empty and GUIDs already present are refused with false rather than an
            // exception, which also keeps the reader's ToDictionary from meeting a duplicate key.
            if (!userGuid.Equals(Guid.Empty) && !userCollection.ContainsKey(userGuid))
            {
                userCollection.Add(userGuid, userLevel);
                return true;
            }

            return false;
        }

        public static bool RemoveUser(Guid userGuid)
        {
            var userCollection = ReadGuidUserLevelAssignments();
            if (RemoveUser(userGuid, userCollection))
            {
                WriteUserLevelAssignments(userCollection);
                return true;
            }

            return false;
        }

        public static bool RemoveUser(Guid userGuid, Dictionary<Guid, UserLevels> userCollection)
        {
            // Refuses Guid.Empty and absent GUIDs, so removing the same user twice returns false
            // the second time.
            if (!userGuid.Equals(Guid.Empty) && userCollection.ContainsKey(userGuid))
            {
                userCollection.Remove(userGuid);
                return true;
            }

            return false;
        }

        public static Dictionary<Guid, UserLevels> ReadGuidUserLevelAssignments()
        {
            InitialiseSettingsFile(s_SettingsFilePath);
            lock (m_FileLock)
            {
                return File.ReadAllLines(s_SettingsFilePath)
                        .Select(x =>
                        {
                            // Empty lines are dropped, and RemoveEmptyEntries lets tokens be
                            // separated by several spaces. A bad first token makes Guid.Parse
                            // throw FormatException, and a GUID on two lines makes ToDictionary
                            // throw ArgumentException.
                            if (string.IsNullOrEmpty(x))
                                return null;
                            return x.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        })
                        .Where(x => x != null)
                        .ToDictionary(x => Guid.Parse(x[0]), x => (UserLevels)Enum.Parse(typeof(UserLevels), x[1]));
            }
        }

        public static Dictionary<string, UserLevels> GetUsernameUserLevelAssignments()
        {
            Dictionary<string, UserLevels> userCollection = new Dictionary<string, UserLevels>();
            foreach (var item in ReadGuidUserLevelAssignments())
            {
                UserPrincipal user = null;
                var failureReason = string.Empty;
                // Only GUIDs that UserLoginManager resolves to an account are kept, keyed by
                // SamAccountName; others are left out, and two GUIDs resolving to the same account
                // name make Add throw.
                if (UserLoginManager.FindUserByGuid(item.Key, out user, out failureReason))
                {
                    userCollection.Add(user.SamAccountName, item.Value);
                }
            }

            return userCollection;
        }

        public static void WriteUserLevelAssignments(Dictionary<Guid,UserLevels> userCollection)
        {
            InitialiseSettingsFile(s_SettingsFilePath);
            lock (m_FileLock)
            {
                // Each entry becomes "GUID level", with the level written as its enum name so
                // Enum.Parse in the reader reads it back; the whole file is replaced.
                File.WriteAllLines(s_SettingsFilePath, userCollection.Select(x => string.Join(" ", x.Key, x.Value)));
            }
            
        }

        private static void InitialiseSettingsFile(string path)
        {
            //Initialise the settings folder if not present
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            
            // Set up an empty file if missing
            if(!File.Exists(path))
            {
                lock (m_FileLock)
                {
                    // File.Create returns an open stream, which is disposed at once so the handle
                    // is released before ReadAllLines or WriteAllLines opens the file.
                    File.Create(path).Dispose();
                }
            }
        }
    }
}
