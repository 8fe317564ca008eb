/*
 * Stand-in for the HTML Help viewer of Windows' hhctrl.ocx (HtmlHelpW), for running the library
 * under Mono where it is absent. Mapped by Evberen.XO.Utility.dll.config. No viewer opens: the
 * call answers the handle of the help window when the CHM file part of the path ("file.chm" of
 * "file.chm::/topic.htm>window", backslashes read as slashes) is readable and starts with the ITSF
 * header, and 0 otherwise.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define HELP_WINDOW_HANDLE 0x4848

intptr_t HtmlHelpW(intptr_t caller, const uint16_t *file, uint32_t command, intptr_t data)
{
    char path[4096], header[4];
    size_t length = 0;
    char *part;
    FILE *chm;

    (void)caller;
    (void)command;
    (void)data;
    if (!file) return 0;
    /* UTF-16 to UTF-8, enough for the characters of a path. */
    for (; *file && length + 4 < sizeof path; file++) {
        uint16_t c = *file;
        if (c < 0x80) path[length++] = (char)c;
        else if (c < 0x800) { path[length++] = (char)(0xC0 | (c >> 6)); path[length++] = (char)(0x80 | (c & 0x3F)); }
        else { path[length++] = (char)(0xE0 | (c >> 12)); path[length++] = (char)(0x80 | ((c >> 6) & 0x3F)); path[length++] = (char)(0x80 | (c & 0x3F)); }
    }
    path[length] = '\0';
    if ((part = strstr(path, "::")) != NULL) *part = '\0';
    if ((part = strchr(path, '>')) != NULL) *part = '\0';
    /* The library passes Windows paths: backslashes separate folders. */
    for (part = path; *part; part++)
        if (*part == '\\') *part = '/';

    chm = fopen(path, "rb");
    if (!chm) return 0;
    length = fread(header, 1, sizeof header, chm);
    fclose(chm);
    return length == sizeof header && memcmp(header, "ITSF", 4) == 0 ? HELP_WINDOW_HANDLE : 0;
}
