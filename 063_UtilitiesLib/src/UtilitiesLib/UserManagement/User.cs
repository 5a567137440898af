using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security;

using UtilitiesLib.DatabaseManager;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.UserManagement
{
    /// <summary>    
    /// Class <c>User</c> models a user that has access to a protected program and is either logged in or logged out.
    /// </summary>
    public class User : DatabaseObject<User>
    {
        public virtual event EventHandler UserChanged;

        
        [DatabaseField]
        [UniqueField]
        public virtual string Username
        {
            get { return m_Username; }

            set
            {
                m_Username = value;
                // The event is raised with a null sender and null args, so handlers cannot tell
                // which user changed.
                UserChanged?.Invoke(null, null);
            }
        }
        
        [DatabaseField]
        public virtual string DisplayName
        {
            get { return m_DisplayName; }

            set
            {
                m_DisplayName = value;
                UserChanged?.Invoke(null, null);
            }
        }
        
        [DatabaseField]
        public virtual string Password
        {
            get { return m_Password; }
            
            set
            {
                m_Password = value;
            }
        }

        [DatabaseField]
        public virtual UserTypes UserType
        {
            get { return m_UserType; }

            set
            {
                m_UserType = value;
            }
        }

        /// <summary>   
        /// Getter: Gets the User Type as a formatted string.
        /// Setter: Sets the User type as a translated string.
        /// </summary>
        ///
        /// <value>The user type as a string.</value>
        public virtual string UserTypeAsString
        {
            get { return m_UserType.TranslatedDescription(); }

            set
            {
                UserTypes userType = UserTypes.None;
                // If the text matches no translated description, the type stays None.
                value.EnumValueFromTranslatedDescription(ref userType);

                m_UserType = userType;
            }
        }

        /// <summary>   
        /// Logs this current user in.
        /// </summary>
        ///
        /// <param name="hashedPassword">The hashed password to log in with.</param>
        public virtual void Login(string hashedPassword)
        {
            // Compares against the stored hash with an ordinal case-sensitive match; a null
            // hashedPassword throws here.
            m_IsAuthenticated = hashedPassword.Equals(m_Password);
        }

        /// <summary>   
        /// Logs this current user out.
        /// </summary>
        public virtual void Logout()
        {
            m_IsAuthenticated = false;
        }
        
        public virtual SecureString SecuredPassword
        {
            get { return m_SecuredPassword; }

            set
            {
                m_SecuredPassword = value;
                UserChanged?.Invoke(null, null);
            }
        }

        /// <summary>   
        /// Determines if the current user can change the password.
        /// </summary>
        ///
        /// <returns>true if the current user can change the password, false otherwise.</returns>
        public virtual bool CanChangePassword
        {
            // Reads CurrentUser.Username, so this throws when nobody is logged in and the rights
            // check fails.
            get { return UserManager.CheckCurrentRights(UserRights.EditPassword, m_UserType) || UserManager.CurrentUser.Username == Username; }
        }

        /// <summary>   
        /// Determines whether the current user can edit.
        /// </summary>
        ///
        /// <returns>true if the current user can edit user, false otherwise.</returns>
        public virtual bool CanEditUser
        {
            // A user not yet saved can always be edited; otherwise editing one's own account is
            // refused even with Edit rights.
            get { return (UserManager.CheckCurrentRights(UserRights.Edit, m_UserType) && UserManager.CurrentUser.Username != Username) || IsNewEntry; }
        }

        /// <summary>   
        /// Gets a value indicating whether this user is authenticated.
        /// </summary>
        ///
        /// <value>true if this user is authenticated; otherwise, false.</value>
        public virtual bool IsAuthenticated
        {
            get { return m_IsAuthenticated; }
        }
        
        /// <summary>   
        /// Gets a value indicating whether this user was created within this current instance of the program.
        /// </summary>
        ///
        /// <value>true if this user is new entry; otherwise, false.</value>
        public virtual bool IsNewEntry
        {
            get { return m_IsNewEntry; }
            set { m_IsNewEntry = value; }
        }

        ///<summary>
        ///Protected empty constructor for NHibernate mapping.
        ///</summary>
        protected User() { }

        ///<summary>
        ///Private constructor for generating a new user starting with default parameters.
        ///</summary>
        private User(string username, string displayName, string password, UserTypes userType)
        {
            // Marks the user as unsaved until Save clears the flag.
            m_IsNewEntry = true;

            //Populate Fields
            m_Username = username;
            m_DisplayName = displayName;
            m_Password = password;
            m_UserType = userType;
        }

        /// <summary>
        /// Creates new user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="displayName">The display name.</param>
        /// <param name="password">The password.</param>
        /// <param name="userType">Type of the user.</param>
        /// <returns>Returns a user with default (null) references.</returns>
        public static User CreateNew(string username, string displayName, string password, UserTypes userType)
        {
            return new User(username, displayName, password, userType);
        }

        /// <summary>   
        /// Loads the exact user with the same name from the database.
        /// </summary>
        ///
        /// <param name="username">The username.</param>
        ///
        /// <returns>User with the same name if found, null otherwise.</returns>
        public static User LoadExact(string username)
        {
            // Exact match only; if more than one row matches, the first one is returned.
            return Load(x => x.Username == username).FirstOrDefault();
        }

        /// <summary>   
        /// Loads all users with similar name to the one provided.
        /// </summary>
        ///
        /// <param name="username">The username.</param>
        ///
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerable`1" /> containing all similar users, otherwise an empty enumerable.</returns>
        public static IEnumerable<User> LoadSimilarUsers(string username)
        {
            // Tries an exact match first and falls back to a case-insensitive match only when
            // nothing is found.
            IEnumerable<User> users = Load(x => x.Username == username);
            if (users == null || users.Count() == 0)
            {
                // Evaluated through the database query provider, so it depends on that provider
                // translating ToLower.
                users = Load(x => x.Username.ToLower() == username.ToLower());
            }

            return users;
        }

        /// <summary>    
        /// See <see cref="DatabaseObject.Save()"/>
        /// </summary>
        public override void Save()
        {
            base.Save();
            // Cleared only after base.Save returns; if saving throws, the user stays marked as
            // new.
            m_IsNewEntry = false;
        }
        
        /// <summary>   
        /// Determines if the current logged in user can do an operation.
        /// </summary>
        ///
        /// <param name="operation">The operation.</param>
        /// <param name="userType">Type of the user.</param>
        ///
        /// <returns>true if the current logged in user can do an operation, false otherwise.</returns>
        public virtual bool CheckRights(UserRights operation, UserTypes userType)
        {
            // The rights table is keyed on this user's own type acting over the target type.
            return UserTypeRights.Exists(UserType, operation, userType) && IsAuthenticated;
        }

        /// <summary>   
        /// Determines if the current logged in user can do an operation on themselves.
        /// </summary>
        ///
        /// <param name="operation">The operation.</param>
        ///
        /// <returns>true if the current logged in user can do an operation, false otherwise.</returns>
        public virtual bool CheckRights(UserRights operation)
        {
            // Checks the right against UserTypes.None as target, meaning an action on the system
            // or on oneself.
            return UserTypeRights.Exists(UserType, operation) && IsAuthenticated;
        }

        private string m_Username;
        private string m_DisplayName;
        private string m_Password;
        private UserTypes m_UserType;

        private bool m_IsAuthenticated;
        private bool m_IsNewEntry;

        private SecureString m_SecuredPassword;
    }
}
