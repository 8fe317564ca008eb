/*
 * Stand-in for the private profile (INI file) functions of Windows' kernel32.dll, for running
 * the library under Mono where kernel32 is absent. Mapped by Evberen.XO.Utility.dll.config.
 * Follows the Windows rules: section and key names compare without case, a value cut to fit
 * returns nSize - 1, a cut double-NUL list returns nSize - 2, a NULL value deletes the key, a
 * NULL key deletes the section, and the first write creates the file.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **lines; int count; } ini_t;

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Lines of any length are read whole. */
static void ini_load(const char *path, ini_t *ini)
{
    char *buffer = NULL;
    size_t size = 0;
    FILE *file = fopen(path, "r");
    ini->lines = NULL;
    ini->count = 0;
    if (!file) return;
    while (getline(&buffer, &size, file) >= 0) {
        buffer[strcspn(buffer, "\r\n")] = '\0';
        ini->lines = realloc(ini->lines, (ini->count + 1) * sizeof(char *));
        ini->lines[ini->count++] = strdup(buffer);
    }
    free(buffer);
    fclose(file);
}

static int ini_save(const char *path, ini_t *ini)
{
    int i;
    FILE *file = fopen(path, "w");
    if (!file) return 0;
    for (i = 0; i < ini->count; i++) fprintf(file, "%s\r\n", ini->lines[i]);
    fclose(file);
    return 1;
}

static void ini_free(ini_t *ini)
{
    int i;
    for (i = 0; i < ini->count; i++) free(ini->lines[i]);
    free(ini->lines);
}

/*
 * Points name at the section name of a "[name]" line and returns the copy of the line it lies in,
 * for the caller to free; NULL for other lines.
 */
static char *section_name(const char *line, char **name)
{
    char *copy = strdup(line), *text = trim(copy), *close;
    if (*text != '[' || !(close = strchr(text, ']'))) {
        free(copy);
        return NULL;
    }
    *close = '\0';
    *name = trim(text + 1);
    return copy;
}

/*
 * Points key and value at the trimmed parts of a "key=value" line and returns the copy of the line
 * they lie in, for the caller to free; NULL for lines without '=' and comments.
 */
static char *key_value(const char *line, char **key, char **value)
{
    char *copy = strdup(line), *text = trim(copy), *equal;
    if (*text == ';' || *text == '[' || !(equal = strchr(text, '='))) {
        free(copy);
        return NULL;
    }
    *equal = '\0';
    *key = trim(text);
    *value = trim(equal + 1);
    return copy;
}

/* Index of the header line of the section, or -1. */
static int find_section(ini_t *ini, const char *section)
{
    char *copy, *name;
    int i, found;
    for (i = 0; i < ini->count; i++)
        if ((copy = section_name(ini->lines[i], &name))) {
            found = strcasecmp(name, section) == 0;
            free(copy);
            if (found) return i;
        }
    return -1;
}

/* Index just past the last line of the section that starts at header. */
static int section_end(ini_t *ini, int header)
{
    char *copy = NULL, *name;
    int i = header + 1;
    while (i < ini->count && !(copy = section_name(ini->lines[i], &name))) i++;
    free(copy);
    return i;
}

static int find_key(ini_t *ini, int header, const char *key)
{
    char *copy, *name, *value;
    int i, found, end = section_end(ini, header);
    for (i = header + 1; i < end; i++)
        if ((copy = key_value(ini->lines[i], &name, &value))) {
            found = strcasecmp(name, key) == 0;
            free(copy);
            if (found) return i;
        }
    return -1;
}

static void remove_lines(ini_t *ini, int from, int to)
{
    int i;
    for (i = from; i < to; i++) free(ini->lines[i]);
    memmove(ini->lines + from, ini->lines + to, (ini->count - to) * sizeof(char *));
    ini->count -= to - from;
}

static void insert_line(ini_t *ini, int at, char *line)
{
    ini->lines = realloc(ini->lines, (ini->count + 1) * sizeof(char *));
    memmove(ini->lines + at + 1, ini->lines + at, (ini->count - at) * sizeof(char *));
    ini->lines[at] = line;
    ini->count++;
}

/* A growing list of NUL-terminated strings, written out as a double-NUL list. */
typedef struct { char *data; size_t length; } list_t;

static void list_add(list_t *list, const char *text)
{
    size_t size = strlen(text) + 1;
    list->data = realloc(list->data, list->length + size);
    memcpy(list->data + list->length, text, size);
    list->length += size;
}

static int list_copy(list_t *list, char *buffer, int size)
{
    int result;
    if (size < 2) {
        if (size == 1) buffer[0] = '\0';
        free(list->data);
        return 0;
    }
    if ((int)list->length + 1 <= size) {
        if (list->length) memcpy(buffer, list->data, list->length);
        buffer[list->length] = '\0';
        if (!list->length) buffer[1] = '\0';
        result = (int)list->length;
    } else {
        memcpy(buffer, list->data, size - 2);
        buffer[size - 2] = '\0';
        buffer[size - 1] = '\0';
        result = size - 2;
    }
    free(list->data);
    return result;
}

static int string_copy(const char *text, char *buffer, int size)
{
    int length = (int)strlen(text);
    if (size <= 0) return 0;
    if (length > size - 1) length = size - 1;
    memcpy(buffer, text, length);
    buffer[length] = '\0';
    return length;
}

int GetPrivateProfileSectionNamesA(char *buffer, int size, const char *path)
{
    ini_t ini;
    list_t list = { NULL, 0 };
    char *copy, *name;
    int i;
    ini_load(path, &ini);
    for (i = 0; i < ini.count; i++)
        if ((copy = section_name(ini.lines[i], &name))) {
            list_add(&list, name);
            free(copy);
        }
    ini_free(&ini);
    return list_copy(&list, buffer, size);
}

int GetPrivateProfileStringA(const char *section, const char *key, const char *def, char *buffer, int size, const char *path)
{
    ini_t ini;
    list_t list = { NULL, 0 };
    char *copy, *name, *value;
    int header, line, i, end, result;

    if (!section) return GetPrivateProfileSectionNamesA(buffer, size, path);
    ini_load(path, &ini);
    header = find_section(&ini, section);
    if (!key) {
        if (header >= 0)
            for (i = header + 1, end = section_end(&ini, header); i < end; i++)
                if ((copy = key_value(ini.lines[i], &name, &value))) {
                    list_add(&list, name);
                    free(copy);
                }
        ini_free(&ini);
        return list_copy(&list, buffer, size);
    }
    line = header >= 0 ? find_key(&ini, header, key) : -1;
    if (line >= 0) {
        char *text;
        copy = key_value(ini.lines[line], &name, &value);
        text = value;
        /* One pair of enclosing quotes is removed. */
        if (strlen(text) >= 2 && (text[0] == '"' || text[0] == '\'') && text[strlen(text) - 1] == text[0]) {
            text[strlen(text) - 1] = '\0';
            text++;
        }
        result = string_copy(text, buffer, size);
    } else {
        /* Trailing blanks of the default are dropped. */
        copy = strdup(def ? def : "");
        for (i = (int)strlen(copy); i > 0 && copy[i - 1] == ' '; i--) copy[i - 1] = '\0';
        result = string_copy(copy, buffer, size);
    }
    free(copy);
    ini_free(&ini);
    return result;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *path)
{
    return GetPrivateProfileStringA(section, key, def, buffer, size, path);
}

int GetPrivateProfileSectionA(const char *section, char *buffer, int size, const char *path)
{
    ini_t ini;
    list_t list = { NULL, 0 };
    char *copy, *name, *value, *entry;
    int header, i, end;
    ini_load(path, &ini);
    header = find_section(&ini, section);
    if (header >= 0)
        for (i = header + 1, end = section_end(&ini, header); i < end; i++)
            if ((copy = key_value(ini.lines[i], &name, &value))) {
                entry = malloc(strlen(name) + strlen(value) + 2);
                sprintf(entry, "%s=%s", name, value);
                list_add(&list, entry);
                free(entry);
                free(copy);
            }
    ini_free(&ini);
    return list_copy(&list, buffer, size);
}

long WritePrivateProfileStringA(const char *section, const char *key, const char *value, const char *path)
{
    ini_t ini;
    char *entry;
    int header, line, result;

    if (!section) return 0;
    ini_load(path, &ini);
    header = find_section(&ini, section);
    if (!key) {
        if (header >= 0) remove_lines(&ini, header, section_end(&ini, header));
    } else if (!value) {
        if (header >= 0 && (line = find_key(&ini, header, key)) >= 0) remove_lines(&ini, line, line + 1);
    } else {
        entry = malloc(strlen(key) + strlen(value) + 2);
        sprintf(entry, "%s=%s", key, value);
        if (header < 0) {
            char *headerLine = malloc(strlen(section) + 3);
            sprintf(headerLine, "[%s]", section);
            insert_line(&ini, ini.count, headerLine);
            insert_line(&ini, ini.count, entry);
        } else if ((line = find_key(&ini, header, key)) >= 0) {
            free(ini.lines[line]);
            ini.lines[line] = entry;
        } else {
            /* New keys follow the last key of the section, before trailing blank lines. */
            int at = section_end(&ini, header);
            while (at > header + 1 && ini.lines[at - 1][strspn(ini.lines[at - 1], " \t")] == '\0') at--;
            insert_line(&ini, at, entry);
        }
    }
    result = ini_save(path, &ini);
    ini_free(&ini);
    return result;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    return WritePrivateProfileStringA(section, key, value, path);
}
