/*
 * shConsole.dll: the console's native helper. It edits the site data files under the systemhound
 * website folder, <SYSTEMHOUND_FOLDER>/Website/ (the current directory when the variable is unset).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <sys/stat.h>

#define PATH_SIZE 4096

static void site_path(char *path, const char *name)
{
    const char *folder = getenv("SYSTEMHOUND_FOLDER");
    size_t length;

    if (folder == NULL || *folder == '\0')
        folder = ".";
    length = strlen(folder);
    while (length > 1 && (folder[length - 1] == '/' || folder[length - 1] == '\\'))
        length--;
    snprintf(path, PATH_SIZE, "%.*s/Website/%s", (int)length, folder, name);
}

static char *read_file(const char *path)
{
    FILE *file = fopen(path, "rb");
    char *text;
    long size;

    if (file == NULL)
        return NULL;
    fseek(file, 0, SEEK_END);
    size = ftell(file);
    rewind(file);
    text = malloc(size + 1);
    text[fread(text, 1, size, file)] = '\0';
    fclose(file);
    return text;
}

/* Restarts the file from its template under Templates/ when reset is set, then appends the piece as a line. */
static void append_piece(const char *name, const char *piece, int reset)
{
    char path[PATH_SIZE], template_name[PATH_SIZE];
    char *text = NULL;
    FILE *file;

    if (reset) {
        snprintf(path, sizeof path, "Templates/%s", name);
        site_path(template_name, path);
        text = read_file(template_name);
    }
    site_path(path, name);
    file = fopen(path, reset ? "w" : "a");
    if (file == NULL) {
        free(text);
        return;
    }
    if (text != NULL)
        fputs(text, file);
    if (*piece != '\0')
        fprintf(file, "%s\n", piece);
    fclose(file);
    free(text);
}

/* Rewrites a site file line by line: a line holding key is dropped (flag < 0) or gets flag as its last argument. */
static void rewrite_lines(const char *name, const char *key, int flag)
{
    char path[PATH_SIZE];
    char *text, *line, *next, *comma;
    FILE *file;

    site_path(path, name);
    text = read_file(path);
    if (text == NULL)
        return;
    file = fopen(path, "w");
    for (line = text; file != NULL && line != NULL; line = next) {
        next = strchr(line, '\n');
        if (next != NULL)
            *next++ = '\0';
        if (strstr(line, key) == NULL)
            fprintf(file, next != NULL ? "%s\n" : "%s", line);
        else if (flag >= 0 && (comma = strrchr(line, ',')) != NULL)
            fprintf(file, "%.*s, %d);\n", (int)(comma - line), line, flag);
    }
    if (file != NULL)
        fclose(file);
    free(text);
}

void LicenseApplication(const char *LicenseString, int ResetFile)
{
    append_piece("Site/Software/License.js", LicenseString, ResetFile);
}

void GroupApplication(const char *GroupString, int ResetFile)
{
    append_piece("Site/Software/Groups.js", GroupString, ResetFile);
}

void BlacklistMachine(const char *BlacklistString, int ResetFile)
{
    append_piece("Site/Hardware/Blacklist.js", BlacklistString, ResetFile);
}

/* MasterSoftware.js lines read Software("GUID", "Name", "Category", 0); the last argument is 1 for a hidden application. */
void HideSoftwareInMasterSoftware(const char *GUIDSoftware, int HideSoftware)
{
    char key[PATH_SIZE];

    snprintf(key, sizeof key, "Software(\"%s\"", GUIDSoftware);
    rewrite_lines("Site/Software/MasterSoftware.js", key, HideSoftware ? 1 : 0);
}

/* Drops the machine's Machine("GUID", "Name"); line and deletes its files in Site/Hardware/<last two chars of GUID>/. */
void DeleteMachine(const char *GUIDMachine)
{
    char name[PATH_SIZE], path[PATH_SIZE];
    const char *folder = GUIDMachine + strlen(GUIDMachine) - 2;

    snprintf(name, sizeof name, "Machine(\"%s\"", GUIDMachine);
    rewrite_lines("Site/Hardware/Machines.js", name, -1);
    snprintf(name, sizeof name, "Site/Hardware/%s/%s.js", folder, GUIDMachine);
    site_path(path, name);
    remove(path);
    snprintf(name, sizeof name, "Site/Hardware/%s/%s_notes.js", folder, GUIDMachine);
    site_path(path, name);
    remove(path);
}

/* Empties Site/Software/Groups/ and writes there one <Group>.js for each group of Groups.js, with its GroupDefinition lines. */
void RebuildGroupFiles(void)
{
    char folder[PATH_SIZE], path[PATH_SIZE];
    char *text, *line, *next, *group, *end;
    DIR *dir;
    struct dirent *entry;
    FILE *file;

    site_path(folder, "Site/Software/Groups/");
    dir = opendir(folder);
    if (dir == NULL) {
        mkdir(folder, 0755);
    } else {
        while ((entry = readdir(dir)) != NULL) {
            if (entry->d_name[0] == '.')
                continue;
            snprintf(path, sizeof path, "%s%s", folder, entry->d_name);
            remove(path);
        }
        closedir(dir);
    }
    site_path(path, "Site/Software/Groups.js");
    text = read_file(path);
    if (text == NULL)
        return;
    for (line = text; line != NULL; line = next) {
        next = strchr(line, '\n');
        if (next != NULL)
            *next++ = '\0';
        /* GroupDefinition("Application", "Group"); */
        line += strspn(line, " \t");
        if (strncmp(line, "GroupDefinition(\"", 17) != 0 || (group = strstr(line, "\", \"")) == NULL || (end = strchr(group + 4, '"')) == NULL)
            continue;
        group += 4;
        snprintf(path, sizeof path, "%s%.*s.js", folder, (int)(end - group), group);
        file = fopen(path, "a");
        if (file != NULL) {
            fprintf(file, "%.*s\n", (int)strcspn(line, "\r"), line);
            fclose(file);
        }
    }
    free(text);
}
