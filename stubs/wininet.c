/*
 * Stand-in for WinINet's InternetGetCookie (wininet.dll), which Mono loads as libwininet.so.
 * It reads the cookie store named by the environment variable MIXI_COOKIES: a plain file with
 * one cookie a line, "<url> <name>=<value>", such as "http://mixi.jp/ BF_SESSION=abc".
 * A line matches when its url starts the url asked for and its name is the name asked for;
 * the answer is "<name>=<value>". Without a store or a match the answer is false.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int InternetGetCookie(const char *url, const char *name, char *data, unsigned int *size)
{
	const char *path = getenv("MIXI_COOKIES");
	char line[1024], *cookie;
	FILE *f;
	int found = 0;

	if (path == NULL || (f = fopen(path, "r")) == NULL)
		return 0;
	while (!found && fgets(line, sizeof line, f) != NULL) {
		line[strcspn(line, "\r\n")] = '\0';
		cookie = strchr(line, ' ');
		if (cookie == NULL)
			continue;
		*cookie++ = '\0';
		found = strncmp(url, line, strlen(line)) == 0
			&& strncmp(cookie, name, strlen(name)) == 0 && cookie[strlen(name)] == '=';
	}
	fclose(f);
	if (!found || strlen(cookie) + 1 > *size)
		return 0;
	strcpy(data, cookie);
	*size = strlen(cookie) + 1;
	return 1;
}
