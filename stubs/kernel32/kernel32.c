/* Stand-in for Windows' kernel32 INI calls, not Microsoft's code: GetPrivateProfileString and
 * WritePrivateProfileString on real INI files, built as libkernel32.so for Mono's
 * DllImport("kernel32"). As on Windows, section and key names match without regard to case and
 * paths may use backslashes. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* The path with a slash for each backslash; free() it. */
static char *unix_path(const char *path)
{
    char *copy = strdup(path), *c;
    for (c = copy; *c; c++) if (*c == '\\') *c = '/';
    return copy;
}

/* The whole file, or "" when it cannot be read; free() it. */
static char *read_all(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n = 0;
    char *text;
    if (f && fseek(f, 0, SEEK_END) == 0) n = ftell(f);
    text = calloc(n > 0 ? n + 1 : 1, 1);
    if (f) {
        rewind(f);
        if (n > 0 && fread(text, 1, n, f) != (size_t)n) text[0] = 0;
        fclose(f);
    }
    return text;
}

static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Whether the text from s to e, spaces trimmed, is name. */
static int span_is(const char *s, const char *e, const char *name)
{
    while (s < e && isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) e--;
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Cuts the next line off *rest; NULL at the end of the text. */
static char *next_line(char **rest)
{
    char *line = *rest, *end;
    if (!*line) return NULL;
    end = strchr(line, '\n');
    if (end) { *end = 0; *rest = end + 1; } else *rest = line + strlen(line);
    return line;
}

/* For a "[name]" line, 1 when the name is section and 0 when not; -1 for any other line. */
static int is_section(const char *line, const char *section)
{
    const char *close = strchr(line, ']');
    while (isspace((unsigned char)*line)) line++;
    return *line == '[' && close ? span_is(line + 1, close, section) : -1;
}

/* For a "key=value" line whose key is key, what follows the '='; else NULL. */
static char *value_of(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    return eq && span_is(line, eq, key) ? eq + 1 : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *file = unix_path(path), *text = read_all(file), *rest = text, *line, *value = NULL;
    int in_section = 0, kind, n;
    while (!value && (line = next_line(&rest))) {
        if ((kind = is_section(line, section)) >= 0) in_section = kind;
        else if (in_section && (value = value_of(line, key))) value = trim(value);
    }
    if (!value) value = (char *)(def ? def : "");
    n = (int)strlen(value);
    if (n > size - 1) n = size - 1;
    if (n >= 0) { memcpy(ret, value, n); ret[n] = 0; }
    free(text);
    free(file);
    return n < 0 ? 0 : n;
}

/* Replaces the key's value, or adds the key at the end of its section, or adds the section. */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *file = unix_path(path), *text = read_all(file), *rest = text, *line;
    int in_section = 0, done = 0, kind;
    FILE *out = fopen(file, "w");
    free(file);
    if (!out) { free(text); return 0; }
    while ((line = next_line(&rest))) {
        if ((kind = is_section(line, section)) >= 0) {
            if (in_section && !done) { fprintf(out, "%s=%s\n", key, val); done = 1; }
            in_section = kind;
        } else if (in_section && !done && value_of(line, key)) {
            fprintf(out, "%s=%s\n", key, val);
            done = 1;
            continue;
        }
        fprintf(out, "%s\n", line);
    }
    if (!done && !in_section) fprintf(out, "[%s]\n", section);
    if (!done) fprintf(out, "%s=%s\n", key, val);
    fclose(out);
    free(text);
    return 1;
}
