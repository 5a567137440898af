/*
 * Holds a fixed permission table of (acting user type, right, target user type) triples and
 * answers whether a given triple is granted. The first lookup fills the table, and both lookup
 * overloads funnel into one membership test. Rights that concern the actor itself or system
 * settings are stored with UserTypes.None as the target, which is what the two-argument overload
 * searches for. Only Admin, Master and Management have entries, so any lookup for another acting
 * type returns false.
 */
using System;
using System.Collections.Generic;

namespace UtilitiesLib.UserManagement
{
    /// <summary>
    /// Class <c>UserTypeRights</c> defines a static table of resources that determine which users can perform which actions over which other users.
    /// <see cref="UserTypes"/>
    /// <see cref="UserRights"/>
    /// </summary>
    public static class UserTypeRights
    {
        /// <summary>
        /// Shared by the whole process; it starts empty and is filled once by PopulateRights, after
        /// which nothing in this class changes it.
        /// </summary>
        private static List<Tuple<UserTypes, UserRights, UserTypes>> m_UserTypeRights
            = new List<Tuple<UserTypes, UserRights, UserTypes>>();

        /// <summary>
        /// Defines the default rights for users.
        /// </summary>
        private static void PopulateRights()
        {
            // The emptiness check makes filling happen once. The first Exists call adds 33
            // entries, and every later call finds a non-empty list and skips.
            if (m_UserTypeRights.Count < 1)
            {
                // Admin Rights
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Add, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Add, UserTypes.Operator));
                // Add with target None lets the two-argument Exists(Admin, Add) succeed; the same
                // pattern repeats for Remove and for Master and Management.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Add, UserTypes.None));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Remove, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Remove, UserTypes.Operator));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Remove, UserTypes.None));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Edit, UserTypes.Management));
                // Admin can edit only Management and Operator users; there is no Admin or Master
                // target, so Exists(Admin, Edit, Admin) is false.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.Edit, UserTypes.Operator));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.EditPassword, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.EditPassword, UserTypes.Operator));

                // Settings rights have no target user, so they are stored with None and checked
                // through the two-argument overload.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.BasicSystemSettings, UserTypes.None));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Admin, UserRights.AdvancedSystemSettings, UserTypes.None));

                // Master Rights
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Add, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Add, UserTypes.Operator));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Add, UserTypes.None));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Remove, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Remove, UserTypes.Operator));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Remove, UserTypes.None));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Edit, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.Edit, UserTypes.Operator));

                // Master is the only type granted EditPassword over Admin; it has no Edit over
                // Admin and no entry at all targeting Master.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.EditPassword, UserTypes.Admin));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.EditPassword, UserTypes.Management));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.EditPassword, UserTypes.Operator));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.BasicSystemSettings, UserTypes.None));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.AdvancedSystemSettings, UserTypes.None));
                // MasterSystemSettings appears only here, so Exists(Master, MasterSystemSettings)
                // is true while the same check for Admin or Management is false.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Master, UserRights.MasterSystemSettings, UserTypes.None));

                // Management Rights
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.Add, UserTypes.Operator));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.Add, UserTypes.None));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.Remove, UserTypes.Operator));
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.Remove, UserTypes.None));

                // Management acts only on Operator users: Exists(Management, Edit, Operator) is
                // true and Exists(Management, Edit, Management) is false.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.Edit, UserTypes.Operator));

                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.EditPassword, UserTypes.Operator));

                // Management gets basic settings only, without the advanced settings that Admin
                // and Master hold.
                m_UserTypeRights.Add(new Tuple<UserTypes, UserRights, UserTypes>(UserTypes.Management, UserRights.BasicSystemSettings, UserTypes.None));
            }
        }

        /// <summary>   
        /// Determines whether the specified operation is allowable by the specified user to act over the self.
        /// </summary>
        ///
        /// <param name="userType">Type of the user.</param>
        /// <param name="userRight">Type of the operation.</param>
        ///
        /// <returns><c>true</c> if the specified operation exists; otherwise, <c>false</c>.</returns>
        public static bool Exists(UserTypes userType, UserRights userRight)
        {
            // Self and system rights are looked up with None as the target, matching how they are
            // stored.
            return Exists(userType, userRight, UserTypes.None);
        }

        /// <summary>   
        /// Determines whether the specified operation is allowable by the specified user to act over specified user type.
        /// </summary>
        ///
        /// <param name="userType">Type of this user.</param>
        /// <param name="userRight">Type of the operation.</param>
        /// <param name="targetUserType">Type of the target user.</param>
        ///
        /// <returns><c>true</c> if the specified operation exists; otherwise, <c>false</c>.</returns>
        public static bool Exists(UserTypes userType, UserRights userRight, UserTypes targetUserType)
        {
            // Fills the table before the first lookup; on later calls this returns at once.
            PopulateRights();
            // Tuple equality compares the three components by value, so a freshly built triple
            // matches a stored one. Absent triples, including any for Operator or None actors,
            // give false.
            return m_UserTypeRights.Contains(new Tuple<UserTypes, UserRights, UserTypes>(userType, userRight, targetUserType));
        }
    }
}
