/* Stand-in for Windows wininet's InternetGetConnectedState, which
 * CBSCustomClientManager.IsNetworkConnected imports, for builds off Windows.
 * Built into libwininet.dll.so. Connected (LAN) means a default route through an
 * interface other than lo in /proc/net/route. */
#include <stdio.h>
#include <string.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *flags, int reserved)
{
    char line[256], iface[64];
    unsigned long destination;
    int connected = 0;
    FILE *routes = fopen("/proc/net/route", "r");
    (void)reserved;
    if (routes) {
        fgets(line, sizeof line, routes); /* the header */
        while (fgets(line, sizeof line, routes))
            if (sscanf(line, "%63s %lx", iface, &destination) == 2 && destination == 0 &&
                strcmp(iface, "lo") != 0)
                connected = 1;
        fclose(routes);
    }
    *flags = connected ? INTERNET_CONNECTION_LAN : 0;
    return connected;
}
