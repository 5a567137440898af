/*
 * Checks a directory's access rules, explicit and inherited, against the current Windows user and
 * the groups that user is in. Only rules that carry every bit of the asked right and name the user
 * or one of their groups count; any such deny rule gives false, otherwise one allow rule is
 * enough.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Utilities.Directories
{
    /// <summary>
    /// Answers whether the current Windows user is granted a right on a directory by its access
    /// rules (a deny rule wins). Windows only.
    /// </summary>
    public class CurrentUserSecurity
    {
        private readonly WindowsIdentity m_CurrentUser = WindowsIdentity.GetCurrent();
        private readonly WindowsPrincipal m_CurrentPrincipal;

        public CurrentUserSecurity()
        {
            m_CurrentPrincipal = new WindowsPrincipal(m_CurrentUser);
        }

        public bool HasAccess(DirectoryInfo directory, FileSystemRights right)
        {
            var rules = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            bool allowed = false;
            foreach (FileSystemAccessRule rule in rules)
            {
                // A rule granting only some of the bits is skipped: asking for Read and Write
                // together, a rule with Read alone does not count.
                if ((rule.FileSystemRights & right) != right)
                    continue;
                var identity = (SecurityIdentifier)rule.IdentityReference;
                if (!identity.Equals(m_CurrentUser.User) && !m_CurrentPrincipal.IsInRole(identity))
                    continue;
                // Returns at once, so an allow rule read earlier cannot outweigh a later deny.
                if (rule.AccessControlType == AccessControlType.Deny)
                    return false;
                allowed = true;
            }
            // False when no rule matched, including when the directory has no rules.
            return allowed;
        }
    }
}
