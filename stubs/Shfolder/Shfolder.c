/* Stand-in for SHGetFolderPath of Windows' shfolder.dll, the form that writes the path in UTF-16 (its caller declares
   it with CharSet.Unicode). The one folder asked for is the user's videos folder (CSIDL_MYVIDEO), found as Mono finds
   it: $XDG_VIDEOS_DIR, else the XDG_VIDEOS_DIR line of user-dirs.dirs in $XDG_CONFIG_HOME (or ~/.config), else
   ~/Videos. Any other folder, or a path longer than the caller's MAX_PATH buffer, is a failure. */
#include <ctype.h>
#include <iconv.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define CSIDL_MYVIDEO 0x000E
#define MAX_PATH 260
#define S_OK 0
#define E_FAIL ((int)0x80004005)

/* A path of the user-dirs file: "$HOME/" and relative paths are taken from the home folder. */
static void from_home(char *path, size_t size, const char *home, const char *value)
{
	if (strncmp(value, "$HOME/", 6) == 0)
		value += 6;
	if (value[0] == '/')
		snprintf(path, size, "%s", value);
	else
		snprintf(path, size, "%s/%s", home, value);
}

static void videos_folder(char *path, size_t size)
{
	const char *home = getenv("HOME");
	const char *config = getenv("XDG_CONFIG_HOME");
	const char *value = getenv("XDG_VIDEOS_DIR");
	char file[4096], line[4096];
	FILE *dirs;

	if (home == NULL)
		home = getpwuid(getuid())->pw_dir;
	if (value != NULL && value[0] != '\0')
	{
		snprintf(path, size, "%s", value);
		return;
	}
	if (config != NULL && config[0] != '\0')
		snprintf(file, sizeof(file), "%s/user-dirs.dirs", config);
	else
		snprintf(file, sizeof(file), "%s/.config/user-dirs.dirs", home);
	snprintf(path, size, "%s/Videos", home);
	dirs = fopen(file, "r");
	if (dirs == NULL)
		return;
	while (fgets(line, sizeof(line), dirs) != NULL)
	{
		char *start = line + strspn(line, " \t");
		char *end = start + strlen(start);
		while (end > start && isspace((unsigned char)end[-1]))
			*--end = '\0';
		if (strncmp(start, "XDG_VIDEOS_DIR=", 15) != 0)
			continue;
		start += 15;
		while (*start == '"')
			start++;
		while (end > start && end[-1] == '"')
			*--end = '\0';
		from_home(path, size, home, start);
		break;
	}
	fclose(dirs);
}

int SHGetFolderPath(void *owner, int folder, void *token, int flags, uint16_t *path)
{
	char folderPath[4096];
	char *in = folderPath;
	char *out = (char *)path;
	size_t inLeft, outLeft = (MAX_PATH - 1) * sizeof(uint16_t);
	iconv_t utf16;

	if (folder != CSIDL_MYVIDEO)
		return E_FAIL;
	videos_folder(folderPath, sizeof(folderPath));
	inLeft = strlen(folderPath);
	utf16 = iconv_open("UTF-16LE", "UTF-8");
	if (utf16 == (iconv_t)-1)
		return E_FAIL;
	if (iconv(utf16, &in, &inLeft, &out, &outLeft) == (size_t)-1)
	{
		iconv_close(utf16);
		path[0] = 0;
		return E_FAIL;
	}
	iconv_close(utf16);
	*(uint16_t *)out = 0;
	return S_OK;
}
