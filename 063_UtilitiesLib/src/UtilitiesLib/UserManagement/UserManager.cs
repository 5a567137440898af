using System;
using System.Collections.Generic;
using System.Linq;

using UtilitiesLib.Extensions;

namespace UtilitiesLib.UserManagement
{
    /// <summary>
    /// Class <c>UserManager</c> is an abstraction of a user manager model.
    /// This supports management of multiple different user types - Master, Admin, Management and Operator (In order of rank).
    /// </summary>
    /// <example>
    /// Login:
    /// <code>
    /// UserManager.LoginUser(username, password);
    /// UserManager.CurrentUser;
    /// </code>
    /// Non-Admin Add User:
    /// <code>
    /// User user = User.CreateNew(newUserUsername, newUserDisplayName, newUserPassword, UserTypes.Operator);
    /// if (UserManager.CheckCurrentRights(UserRights.Add, user.UserType))
    /// {
    ///     user.Save();
    /// }
    /// </code>
    /// Add definition for a C# object, override this function.
    /// <code>
    /// public override void Save()
    ///     {
    ///         if (m_DateAdded == DateTime.MinValue)
    ///         {
    ///             m_DateAdded = DateTime.Now;
    ///         }
    /// 
    ///         if (m_AddedBy == null)
    ///         {
    ///             m_AddedBy = UserManager.CurrentUser;
    ///         }
    ///         
    ///         m_DateModified = DateTime.Now;
    ///         m_ModifiedBy = UserManager.CurrentUser;
    ///         base.Save();
    ///     }
    /// </code>
    /// </example>
    public static class UserManager
    {
        /// <summary>
        /// Holds username, type and hashed default password; each hash is salted with its own
        /// username.
        /// </summary>
        private static readonly List<Tuple<string, UserTypes, string>> s_DefaultUsernames
            = new List<Tuple<string, UserTypes, string>>
        {
            Tuple.Create(s_MasterUsername, UserTypes.Master, "Super_User!".GetHashedString(s_MasterUsername)),
            Tuple.Create(s_AdminUsername, UserTypes.Admin, s_AdminDefaultPassword.GetHashedString(s_AdminUsername))
        };

        private static User m_CurrentUser;

        private const string s_MasterUsername = "Master";
        private const string s_AdminUsername = "Admin";
        private const string s_MasterPassword = "Super_User!";
        private const string s_AdminDefaultPassword = "admin";

        private static readonly object m_Lock = new object();

        /// <summary>
        /// Initialises the <see href="DatabaseManager"/> with the default users if missing.
        /// </summary>
        public static void InitialiseDefaultUsers()
        {
            // Only creates accounts that are missing, so a changed password on an existing default
            // account is kept.
            s_DefaultUsernames.ForEach(x =>
            {
                if (User.LoadExact(x.Item1) == null)
                {
                    // The username doubles as display name for the default accounts.
                    User.CreateNew(x.Item1, x.Item1, x.Item3, x.Item2).Save();
                }
            });
        }

        /// <summary>    
        /// Gets a reference field that points to the logged in user.
        /// </summary>
        ///
        /// <value>The current user.</value>
        public static User CurrentUser
        {
            get
            {
                lock (m_Lock)
                {
                    return m_CurrentUser;
                }
            }
        }

        /// <summary>   
        /// Is a user currently logged in?
        /// </summary>
        /// <returns>true if a currently logged in user is authenticated, false otherwise.</returns>
        public static bool IsUserLoggedIn()
        {
            return CurrentUser != null && CurrentUser.IsAuthenticated;
        }

        /// <summary>   
        /// Gets the current logged in user's display name string.
        /// </summary>
        ///
        /// <returns>The current user's display name string.</returns>
        public static string CurrentUserDisplayName()
        {
            string displayName = string.Empty;
            if (IsUserLoggedIn())
            {
                displayName = CurrentUser.DisplayName;
            }
            return displayName;
        }

        /// <summary>   
        /// Gets the current logged in user's username string.
        /// </summary>
        ///
        /// <returns>The current user's username string.</returns>
        public static string CurrentUsername()
        {
            string username = string.Empty;
            if (IsUserLoggedIn())
            {
                username = CurrentUser.Username;
            }
            return username;
        }

        /// <summary>   
        /// Gets the current logged in user's type.
        /// </summary>
        ///
        /// <returns>The current user type.</returns>
        public static UserTypes CurrentUserType()
        {
            UserTypes userType = UserTypes.None;
            if (IsUserLoggedIn())
            {
                userType = CurrentUser.UserType;
            }
            return userType;
        }

        /// <summary>   
        /// Determines whether the specified operation is allowable by the current user.
        /// </summary>
        ///
        /// <param name="operation">The operation.</param>
        /// <param name="userType">Type of the user.</param>
        ///
        /// <returns><c>true</c> if the specified operation exists; otherwise, <c>false</c>.</returns>
        public static bool CheckCurrentRights(UserRights operation, UserTypes userType)
        {
            return IsUserLoggedIn() && CurrentUser.CheckRights(operation, userType);
        }

        /// <summary>   
        /// Determines whether the specified operation is allowable by the current user.
        /// </summary>
        ///
        /// <param name="operation">The operation.</param>
        ///
        /// <returns><c>true</c> if the specified operation exists; otherwise, <c>false</c>.</returns>
        public static bool CheckCurrentRights(UserRights operation)
        {
            return IsUserLoggedIn() && CurrentUser.CheckRights(operation);
        }

        /// <summary>
        /// Logs in a specified user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>true if the log in attempt is successful, false otherwise.</returns>
        public static bool LoginUser(string username, string password)
        {
            // Login may match several case variants of the username; the first whose password hash
            // matches wins.
            List<User> users = User.LoadSimilarUsers(username).ToList();
            if (users != null)
            {
                foreach (User matchingUser in users)
                {
                    // The hash is salted with the stored username, so the database casing is used
                    // rather than what the user typed.
                    matchingUser.Login(password.GetHashedString(matchingUser.Username));
                    if (matchingUser.IsAuthenticated)
                    {
                        // Any previously logged in user is logged out before being replaced, so
                        // only one user is authenticated at a time.
                        if (m_CurrentUser != null)
                        {
                            m_CurrentUser.Logout();
                            m_CurrentUser = null;
                        }
                        // Written without taking m_Lock, which only the CurrentUser getter uses.
                        m_CurrentUser = matchingUser;
                        return true;
                    }
                }
            }
            // An unknown username and a wrong password both give false, with no difference between
            // them.
            return false;
        }
        
        /// <summary>   
        /// Logs out the current user.
        /// </summary>
        public static void LogoutUser()
        {
            if (m_CurrentUser != null)
            {
                m_CurrentUser.Logout();
                // Logout always clears authentication, so the current user is always cleared here.
                if (!m_CurrentUser.IsAuthenticated)
                {
                    m_CurrentUser = null;
                }
            }
        }
    }
}
