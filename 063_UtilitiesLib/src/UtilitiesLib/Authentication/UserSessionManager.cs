/*
 * Keeps a process-wide table of session tokens keyed by session id, reached through the lazily
 * created Instance. Access to the table locks on the dictionary itself. A Scheduler started in the
 * constructor calls RefreshSessionList every 30 minutes to drop tokens whose IsSessionValid is
 * false. ValidateSessionId checks validity too, so an expired token is refused before it is
 * purged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Encryption;

namespace UtilitiesLib.Authentication
{
  public sealed class UserSessionManager
  {
    private const string s_InvalidUserGuidMsg = "Empty user ID";

    /// <summary>
    /// Milliseconds: 1000 × 60 × 30 = 1,800,000.
    /// </summary>
    private const double s_RefreshInterval = 1000 * 60 * 30; // 30 minutes.

    private static Dictionary<string, SessionToken> m_ActiveUserSessions = new Dictionary<string, SessionToken>();

    private static UserSessionManager m_UserSessionManager;

    private Scheduler m_RefreshSessionListScheduler;

    public Dictionary<string, SessionToken> ActiveUserSessions()
    {
      lock (m_ActiveUserSessions)
      {
        // Callers get a copy they can enumerate without holding the lock; the token objects are
        // the same ones the table holds.
        return new Dictionary<string, SessionToken>(m_ActiveUserSessions);
      }
    }

    public static UserSessionManager Instance
    {
      get
      {
        if (m_UserSessionManager == null)
        {
          m_UserSessionManager = new UserSessionManager();
        }

        return m_UserSessionManager;
      }
    }

    private UserSessionManager()
    {
      lock (m_ActiveUserSessions)
      {
        m_ActiveUserSessions = new Dictionary<string,SessionToken>();
      }

      m_RefreshSessionListScheduler = new Scheduler(s_RefreshInterval, () => RefreshSessionList());
      m_RefreshSessionListScheduler.Start();
    }

    public void RefreshSessionList()
    {
      lock (m_ActiveUserSessions)
      {
        if (m_ActiveUserSessions.Count > 0)
        {
          // Removes the invalid tokens in place so the dictionary used as the lock stays the same
          // object.
          foreach (string key in m_ActiveUserSessions.Where(x => !x.Value.IsSessionValid).Select(kv => kv.Key).ToList())
          {
            m_ActiveUserSessions.Remove(key);
          }
        }
      }
    }

    public string AddNewSession(Guid userGuid, double timeout)
    {
      return AddNewSession(userGuid, timeout, null);
    }

    public string AddNewSession(Guid userGuid, double timeout, EncryptionKey sharedSecret)
    {
      if (userGuid.Equals(Guid.Empty))
      {
        // Guid.Empty is refused, so every stored session carries a non-empty user id.
        throw new ArgumentException();
      }

      SessionToken token = new SessionToken(userGuid, timeout);

      if (sharedSecret != null)
      {
        token.SharedKey = sharedSecret;
      }

      lock (m_ActiveUserSessions)
      {
        // Dictionary.Add throws if the token's SessionId is already in the table.
        m_ActiveUserSessions.Add(token.SessionId, token);
      }

      return token.SessionId;
    }

    public bool ValidateSessionId(string sessionId)
    {
      lock (m_ActiveUserSessions)
      {
        if (m_ActiveUserSessions.ContainsKey(sessionId))
        {
          // A token that is present but invalid returns false, yet stays stored until the next
          // refresh or RemoveSession.
          return m_ActiveUserSessions[sessionId].IsSessionValid;
        }
      }

      return false;
    }

    public bool RemoveSession(string sessionId)
    {
      lock (m_ActiveUserSessions)
      {
        if (m_ActiveUserSessions.ContainsKey(sessionId))
        {
          m_ActiveUserSessions[sessionId] = null;
          return m_ActiveUserSessions.Remove(sessionId);
        }
      }

      return false;
    }
  }
}
