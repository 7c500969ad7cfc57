/*
 * Stand-in for WinINet's InternetGetCookie (wininet.dll), which Mono loads as libwininet.so.
 * It reads the cookie store named by the environment variable MIXI_COOKIES: a plain file with
 * one cookie a line, "<url> <name>=<value>", such as "http://mixi.jp/ BF_SESSION=abc".
 * As in WinINet, the name asked for is not used: the answer holds every cookie whose url starts
 * the url asked for, "<name>=<value>; <name>=<value>". Without a store or a match it is false.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int InternetGetCookie(const char *url, const char *name, char *data, unsigned int *size)
{
	const char *path = getenv("MIXI_COOKIES");
	char line[1024], answer[4096] = "", *cookie;
	FILE *f;

	if (path == NULL || (f = fopen(path, "r")) == NULL)
		return 0;
	while (fgets(line, sizeof line, f) != NULL) {
		line[strcspn(line, "\r\n")] = '\0';
		cookie = strchr(line, ' ');
		if (cookie == NULL)
			continue;
		*cookie++ = '\0';
		if (strncmp(url, line, strlen(line)) == 0 && strlen(answer) + strlen(cookie) + 3 < sizeof answer)
			strcat(strcat(answer, *answer ? "; " : ""), cookie);
	}
	fclose(f);
	if (*answer == '\0' || strlen(answer) + 1 > *size)
		return 0;
	strcpy(data, answer);
	*size = strlen(answer) + 1;
	return 1;
}
