using System.Net;
using System.Net.NetworkInformation;
using System;
using System.Net.Sockets;
using Cirrious.CrossCore;

namespace QuasaDex.Shared.Network
{
	public static class NetworkUtils
	{
		/// <summary>
		/// Determines whether an IpAddress is in the given subnet.
		/// </summary>
		/// <returns><c>true</c> if is ip in subnet the specified ipAddress subnetMask; otherwise, <c>false</c>.</returns>
		/// <param name="ipAddress">Ip address.</param>
		/// <param name="subnetMask">Subnet mask.</param>
		public static Boolean IsIpInSubnet(IPAddress ipAddress, IPAddress subnetMask)
		{
			// True only when masking ipAddress with subnetMask yields subnetMask itself.
			// subnetMask needs at least as many bytes as ipAddress, or the loop indexes past its
			// end.
			byte[] ip = ipAddress.GetAddressBytes();
			byte[] subnet = subnetMask.GetAddressBytes();

			byte[] network = new byte[ip.Length];
			for (int i = 0; i < network.Length; i++)
			{
				network[i] = (byte)(ip[i] & subnet[i]);
			}

			return subnetMask.Equals(new IPAddress(network));
		}


		public static IPAddress[] GetHostAddresses(Uri url)
		{
			// Only a SocketException is logged and turned into null; other exceptions propagate.
			try {
				return Dns.GetHostAddresses(url.Host);
			} catch(SocketException e){
				Mvx.Error("Could not determine host addresses. " + e);
			}

			return null;
		}

	}
}
