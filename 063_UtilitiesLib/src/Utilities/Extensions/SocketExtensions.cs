/*
 * Sends ASCII text over a socket and checks whether a reply starts with an expected three-digit
 * numeric code, waiting up to three seconds for data.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace Utilities.Extensions
{
  public static class SocketExtensions
  {
    public static bool CheckResponse(this Socket socket, int expectedCode)
    {
      TimeSpan t = TimeSpan.FromSeconds(3);
      DateTime startTime = DateTime.Now;

      // Spins on Available without sleeping until bytes arrive or three seconds pass.
      while (socket.Available == 0)
      {
        if (DateTime.Now - startTime > t)
        {
          return false;
        }        
      }

      Byte[] receiveData = new byte[1024];
      socket.Receive(receiveData, 0, Math.Min(socket.Available, receiveData.Length), SocketFlags.None);
      // A reply such as "250 OK" parses to 250 and matches an expected code of 250.
      if (Convert.ToInt32(Encoding.ASCII.GetString(receiveData).Substring(0, 3)) == (int)expectedCode)
      {
        return true;
      }
      return false;
    }

    public static void SendData(this Socket socket, string data)
    {
      socket.Send(Encoding.ASCII.GetBytes(data), 0, data.Length, SocketFlags.None);
    }
  }
}
