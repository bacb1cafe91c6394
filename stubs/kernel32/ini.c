/*
 * Stand-in for the two INI calls of kernel32.dll that Module/ComIni.cs imports
 * (GetPrivateProfileString, WritePrivateProfileString), which Mono on Linux lacks.
 * Built by the project's build into libkernel32ini.so beside the exe and mapped by
 * the <dllmap> of App.config. Files are read and written as UTF-8 text
 * ([section] lines, key=value lines); section and key names match case-insensitively,
 * a relative path is taken from the current working folder.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* Reads the whole file; NULL when it cannot be opened. */
static char *read_all(const char *path, long *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(*len + 1);
    *len = (long)fread(buf, 1, *len, f);
    buf[*len] = '\0';
    fclose(f);
    return buf;
}

/* If the line is "[name]", copies name into out and returns 1. */
static int section_of(const char *line, char *out, size_t size)
{
    char tmp[1024], *t, *e;
    strncpy(tmp, line, sizeof tmp - 1);
    tmp[sizeof tmp - 1] = '\0';
    t = trim(tmp);
    if (*t != '[' || !(e = strchr(t, ']'))) return 0;
    *e = '\0';
    strncpy(out, trim(t + 1), size - 1);
    out[size - 1] = '\0';
    return 1;
}

/* If the line is "key=value" with the given key, returns the value's start in line. */
static const char *value_of(const char *line, const char *key)
{
    const char *eq = strchr(line, '=');
    char name[1024];
    size_t n;
    if (!eq || *line == ';' || *line == '#') return NULL;
    n = (size_t)(eq - line);
    if (n >= sizeof name) return NULL;
    memcpy(name, line, n);
    name[n] = '\0';
    return strcasecmp(trim(name), key) == 0 ? eq + 1 : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    long len;
    char *text = read_all(path, &len), *line, *save = NULL;
    char current[1024] = "";
    const char *found = NULL;
    char value[4096];
    int in_section = 0, n;

    if (size <= 0) return 0;
    if (text) {
        char *start = text;
        if ((unsigned char)start[0] == 0xEF && (unsigned char)start[1] == 0xBB && (unsigned char)start[2] == 0xBF) start += 3;
        for (line = strtok_r(start, "\n", &save); line; line = strtok_r(NULL, "\n", &save)) {
            line[strcspn(line, "\r")] = '\0';
            if (section_of(line, current, sizeof current)) {
                in_section = strcasecmp(current, section) == 0;
                continue;
            }
            if (in_section && (found = value_of(trim(line), key))) {
                strncpy(value, found, sizeof value - 1);
                value[sizeof value - 1] = '\0';
                found = trim(value);
                break;
            }
        }
    }
    if (!found) found = def ? def : "";
    n = (int)strlen(found);
    if (n > size - 1) n = size - 1;
    memcpy(ret, found, n);
    ret[n] = '\0';
    free(text);
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value,
                              const char *path)
{
    long len = 0;
    char *text = read_all(path, &len);
    FILE *f;
    char current[1024] = "";
    int in_section = 0, seen_section = 0, written = 0;
    char *p, *next;

    if (!text) { text = malloc(1); text[0] = '\0'; len = 0; }
    f = fopen(path, "wb");
    if (!f) { free(text); return 0; }

    for (p = text; *p; p = next) {
        char line[4096];
        size_t n;
        next = strchr(p, '\n');
        next = next ? next + 1 : p + strlen(p);
        n = (size_t)(next - p);
        if (n >= sizeof line) n = sizeof line - 1;
        memcpy(line, p, n);
        line[n] = '\0';
        line[strcspn(line, "\r\n")] = '\0';

        if (section_of(line, current, sizeof current)) {
            /* leaving the wanted section without having found the key: add it there */
            if (in_section && !written && value) { fprintf(f, "%s=%s\n", key, value); written = 1; }
            in_section = strcasecmp(current, section) == 0;
            seen_section |= in_section;
        } else if (in_section && !written && value_of(trim(line), key)) {
            if (value) fprintf(f, "%s=%s\n", key, value);
            written = 1;
            continue;
        }
        fwrite(p, 1, (size_t)(next - p), f);
        if (next[-1] != '\n') fputc('\n', f);
    }
    if (!written && value) {
        if (!seen_section) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, value);
    }
    fclose(f);
    free(text);
    return 1;
}
