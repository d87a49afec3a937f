/*
 * Reports whether a server accepts a TCP connection within three seconds. The host comes from the
 * argument, else ELSAVEL_SERVER, else the default server. A scheme is added when missing so that
 * Uri can supply the port, and any error counts as unreachable.
 */
using System;
using System.Net.Sockets;
using ElsaVel.BusinessLogic.Http.Interfaces;

namespace ElsaVel.Droid.Services
{
    public class Reachability : IReachability
    {
        private const string DefaultServer = "https://tipping-api.example";

        public bool IsHostReachable(string host = null)
        {
            var address = host ?? Environment.GetEnvironmentVariable("ELSAVEL_SERVER");
            if (string.IsNullOrEmpty(address))
            {
                address = DefaultServer;
            }
            if (!address.Contains("://"))
            {
                address = "https://" + address;
            }

            try
            {
                var uri = new Uri(address);
                using (var client = new TcpClient())
                {
                    // Without an explicit port, the https default of 443 is used.
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(TimeSpan.FromSeconds(3)) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
