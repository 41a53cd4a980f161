/* Stand-in of Windows' iphlpapi.dll (the OS network helper), built by host/Host.csproj with gcc: GetNetworkParams,
   which the test menu's network check calls for the DNS domain name. Host name from gethostname, domain from the
   "domain" (else the first "search") line of /etc/resolv.conf; the other FIXED_INFO fields stay zero. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define ERROR_SUCCESS 0u
#define ERROR_BUFFER_OVERFLOW 111u

typedef struct ip_addr_string { struct ip_addr_string *Next; char IpAddress[16]; char IpMask[16]; unsigned Context; } IP_ADDR_STRING;
typedef struct
{
	char HostName[132];
	char DomainName[132];
	IP_ADDR_STRING *CurrentDnsServer;
	IP_ADDR_STRING DnsServerList;
	unsigned NodeType;
	char ScopeId[260];
	unsigned EnableRouting, EnableProxy, EnableDns;
} FIXED_INFO;

unsigned GetNetworkParams(FIXED_INFO *info, unsigned *outLen)
{
	if (info == NULL || *outLen < sizeof(FIXED_INFO)) { *outLen = sizeof(FIXED_INFO); return ERROR_BUFFER_OVERFLOW; }
	memset(info, 0, sizeof(FIXED_INFO));
	gethostname(info->HostName, sizeof info->HostName - 1);
	FILE *f = fopen("/etc/resolv.conf", "r");
	char line[512], key[16], value[132];
	while (f != NULL && fgets(line, sizeof line, f) != NULL)
	{
		if (sscanf(line, "%15s %131s", key, value) != 2) continue;
		if (strcmp(key, "domain") == 0 || (strcmp(key, "search") == 0 && info->DomainName[0] == 0))
			strcpy(info->DomainName, value);
	}
	if (f != NULL) fclose(f);
	return ERROR_SUCCESS;
}
