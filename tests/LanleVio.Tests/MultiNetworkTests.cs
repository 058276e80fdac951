/*
 * Compares MultiNetwork.SearchNetwork with a list built directly from NetworkInterface. That list
 * holds every IPv4 unicast address of every up, non-loopback adapter, as "name address", in the
 * same order. The result arrives through OnStopNetworkInterface, which must have fired by the time
 * SearchNetwork returns, since found is checked right after.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using MultiNetworkInterfaceLib;
using Xunit;

namespace LanleVio.Tests
{
    public class MultiNetworkTests
    {
        [Fact]
        public void SearchNetwork_ReportsThisMachinesIPv4AddressesWithoutLoopback()
        {
            IEnumerable<string> expected = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => ni.Name + " " + a.Address));
            List<InterfaceModel> found = null;
            MultiNetwork net = new MultiNetwork();
            net.OnStopNetworkInterface += list => found = list;

            net.SearchNetwork();

            Assert.NotNull(found);
            Assert.Equal(expected, found.Select(m => m.Name + " " + m.Address));
        }
    }
}
