/* Stand-in for Windows' shlwapi.dll (part of Windows, not on this machine): PathCreateFromUrl for Mono's P/Invoke,
   built as libshlwapi.so beside each program. A file:// URL becomes a local path (with %XX escapes decoded) and 0 is
   returned; anything else gives E_INVALIDARG and leaves the buffer alone, as Windows does. */
#include <string.h>
#include <strings.h>

#define E_INVALIDARG ((int)0x80070057)
#define E_POINTER ((int)0x80004003)

static int hex_value(char c)
{
	if (c >= '0' && c <= '9') return c - '0';
	if (c >= 'a' && c <= 'f') return c - 'a' + 10;
	if (c >= 'A' && c <= 'F') return c - 'A' + 10;
	return -1;
}

int PathCreateFromUrl(const char *url, char *path, unsigned int *pathLength, unsigned int reserved)
{
	const char *src;
	size_t i = 0;
	(void)reserved;
	if (url == NULL || path == NULL || pathLength == NULL)
		return E_INVALIDARG;
	if (strncasecmp(url, "file:", 5) != 0)
		return E_INVALIDARG;
	src = url + 5;
	if (strncmp(src, "///", 3) == 0)
		src += 3;
	else if (strncmp(src, "//", 2) == 0)
		src += 2;
	if (src[0] != '/' && !(src[0] && src[1] == ':'))
		src--;	/* keep the leading '/' of an absolute Unix path */
	for (; *src; src++)
	{
		char c = *src;
		if (c == '%' && hex_value(src[1]) >= 0 && hex_value(src[2]) >= 0)
		{
			c = (char)(hex_value(src[1]) * 16 + hex_value(src[2]));
			src += 2;
		}
		if (i + 1 >= *pathLength)
			return E_POINTER;
		path[i++] = c;
	}
	path[i] = '\0';
	*pathLength = (unsigned int)i;
	return 0;
}
