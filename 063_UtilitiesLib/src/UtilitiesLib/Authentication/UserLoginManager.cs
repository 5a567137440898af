using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.Authentication
{
  /// <summary>
  /// Provides methods for login based verification.
  /// </summary>
  public class UserLoginManager
  {
    /// <summary>
    /// Returns cannot find user messege
    /// </summary>
    private const string s_CannotFindUser = "Unable to find specified user.";

    /// <summary>
    /// Gets a value indicating if the user credentials provided exist on the local system.
    /// </summary>
    /// <param name="username">Username of the user</param>
    /// <param name="password">Password of the user.</param>
    /// <param name="result">If object exists on local system, the directory entry for that object will be returned.</param>
    /// <param name="errorCode">If there is any error, the error code integer will be returned here. </param>
    /// <returns><see langword="true"/> if user successfully authenticates or false if they do not.</returns>
    public static bool ValidateCredentials(string username, SecureString password, out DirectoryEntry result, out int errorCode)
    {
      // Out parameters are set first because every path must assign them, including the COM
      // failure path.
      errorCode = 0;
      result = null;
      // A DirectoryEntry with no path binds with the supplied username and password. This entry is
      // disposed on exit, but the returned result is a separate entry and is not disposed here.
      using (DirectoryEntry entry = new DirectoryEntry())
      {
        entry.Username = username;
        // DirectoryEntry.Password only takes a plain string, so the secure password is converted
        // here.
        entry.Password = password.SecureStringToString();
        DirectorySearcher searcher = new DirectorySearcher(entry);
        searcher.Filter = "(objectclass=user)";

        try
        {
          // A failed bind or search shows up as a COMException. Only that type is caught, so any
          // other exception reaches the caller.
          result = searcher.FindOne().GetDirectoryEntry();
          return true;
        }
        catch (COMException comEx)
        {
          // ErrorCode holds the HRESULT of the COM failure.
          errorCode = comEx.ErrorCode;
        }

        return false;
      }
    }

    /// <summary>
    /// Given a username this method will attempt to find it on the OS
    /// </summary>
    /// <param name="username"><see langword="string"/> containing the username.</param>
    /// <param name="result">If object exists on local system, the directory entry for that object will be returned.</param>
    /// <param name="errorMsg">If there is any error, the error will be returned here.</param>
    /// <returns><see langword="true"/> if user exists on system or <see langword="false"/> if they do not.</returns>
    public static bool FindUserByName(string username, out UserPrincipal result, out string errorMsg)
    {
      errorMsg = string.Empty;
      result = null;

      try
      {
        // ContextType.Machine searches accounts on the local computer only, not a domain.
        PrincipalContext pc = new PrincipalContext(ContextType.Machine);
        result = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, username);

        if (result == null)
        {
          errorMsg = s_CannotFindUser;
          return false;
        }

        return true;
      }
      catch (Exception ex)
      {
        // Only principal and COM errors become a false result with a message. Anything else is
        // rethrown with its stack trace kept.
        if (ex is PrincipalException || ex is COMException)
        {
          errorMsg = ex.Message;
        }
        else
        {
          throw;
        }
      }

      return false;
    }

    /// <summary>
    /// Given a user GUID this method will attempt to find it on the OS
    /// </summary>
    /// <param name="userGuid"><see cref="Guid"/> containing the user guid.</param>
    /// <param name="result">If object exists on local system, the directory entry for that object will be returned.</param>
    /// <param name="errorMsg">If there is any error, the error will be returned here.</param>
    /// <returns><see langword="true"/> if user exists on system or <see langword="false"/> if they do not.</returns>
    public static bool FindUserByGuid(Guid userGuid, out UserPrincipal result, out string errorMsg)
    {
      errorMsg = string.Empty;
      result = null;

      try
      {
        PrincipalContext pc = new PrincipalContext(ContextType.Machine);
        // FindByIdentity takes the identity value as a string, so the Guid is passed in its string
        // form.
        result = UserPrincipal.FindByIdentity(pc, IdentityType.Guid, userGuid.ToString());

        if (result == null)
        {
          errorMsg = s_CannotFindUser;
          return false;
        }

        return true;
      }
      catch (Exception ex)
      {
        if (ex is PrincipalException || ex is COMException)
        {
          errorMsg = ex.Message;
        }
        else
        {
          throw;
        }
      }

      return false;
    }

    /// <summary>
    /// Finds the <see cref="Guid"/> for a user registered on the computer using it's username
    /// </summary>
    /// <param name="username"><see cref="string"/> containing the username.</param>
    /// <returns><see cref="Guid"/> representing the user if it exists or <see cref="Guid.Empty"/> if it does not.</returns>
    public static Guid FindGuidByUsername(string username)
    {
      UserPrincipal user = null;
      string error = string.Empty;

      if (FindUserByName(username, out user, out error))
      {
        // UserPrincipal.Guid is nullable, and its Value is read directly once the lookup has
        // succeeded.
        return user.Guid.Value;
      }

      // Guid.Empty covers both "not found" and a failed lookup, because the error text is
      // discarded.
      return Guid.Empty;
    }
  }
}
