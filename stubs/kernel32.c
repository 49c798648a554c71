/* Stand-in for Windows kernel32's profile-string functions that IniFile imports
 * (WritePrivateProfileString, GetPrivateProfileString), for builds off Windows.
 * Built into libkernel32.so. Strings arrive as UTF-8; section and key names match
 * without regard to case, as on Windows. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* The whole file as a string; NULL when it can't be read. */
static char *read_all(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    rewind(f);
    char *text = malloc(size + 1);
    text[fread(text, 1, size, f)] = '\0';
    fclose(f);
    return text;
}

/* Whether [begin, end), less surrounding blanks, is name. */
static int same_name(const char *begin, const char *end, const char *name)
{
    while (begin < end && (*begin == ' ' || *begin == '\t'))
        begin++;
    while (end > begin && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r'))
        end--;
    return (size_t)(end - begin) == strlen(name) && strncasecmp(begin, name, end - begin) == 0;
}

/* Finds key's line in section: returns its start and sets *line_end before its line break.
 * When the key is missing, returns NULL and sets *insert to the end of the section's last
 * non-blank line, or to NULL when the section is missing too. */
static const char *find_key(const char *text, const char *section, const char *key,
                            const char **line_end, const char **insert)
{
    int in_section = 0;
    *insert = NULL;
    for (const char *line = text; *line; ) {
        const char *end = strchr(line, '\n');
        const char *next = end ? end + 1 : line + strlen(line);
        if (!end)
            end = next;
        const char *p = line + strspn(line, " \t");
        const char *close = memchr(p, ']', end - p);
        if (*p == '[' && close) {
            in_section = same_name(p + 1, close, section);
            if (in_section)
                *insert = next;
        } else if (in_section) {
            const char *equals = memchr(p, '=', end - p);
            if (equals && same_name(p, equals, key)) {
                *line_end = end > line && end[-1] == '\r' ? end - 1 : end;
                return line;
            }
            if (p + strspn(p, " \t\r") < end)
                *insert = next;
        }
        line = next;
    }
    return NULL;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *path)
{
    char *text = read_all(path);
    if (!text)
        text = calloc(1, 1);
    const char *line_end, *insert;
    const char *line = find_key(text, section, key, &line_end, &insert);
    const char *cut = line ? line : insert ? insert : text + strlen(text);
    const char *resume = line ? line_end : cut;
    FILE *f = fopen(path, "wb");
    if (!f) {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut - text, f);
    if (!line && cut > text && cut[-1] != '\n')
        fputs("\n", f);
    if (!line && !insert)
        fprintf(f, "[%s]\n", section);
    fprintf(f, line ? "%s=%s" : "%s=%s\n", key, value);
    fputs(resume, f);
    free(text);
    return fclose(f) == 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *default_value,
                            char *buffer, int size, const char *path)
{
    if (size <= 0)
        return 0;
    char *text = read_all(path);
    const char *line_end, *insert;
    const char *line = text ? find_key(text, section, key, &line_end, &insert) : NULL;
    const char *value = default_value ? default_value : "";
    size_t length = strlen(value);
    if (line) {
        value = strchr(line, '=') + 1;
        value += strspn(value, " \t");
        length = line_end - value;
        while (length > 0 && (value[length - 1] == ' ' || value[length - 1] == '\t'))
            length--;
    }
    if (length > (size_t)size - 1)
        length = size - 1;
    memcpy(buffer, value, length);
    buffer[length] = '\0';
    free(text);
    return (int)length;
}
