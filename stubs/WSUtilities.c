/* Stand-in for the product's WSUtilities.dll: the customize file reader and the launcher
 * that CustomizeClient imports, for builds off Windows. Built into libWSUtilities.dll.so.
 * Strings are UTF-16; sizes count characters, terminator included.
 *
 * Customize file: a root <Customize> holding items (<Setting> or <URL>, each with Name and
 * Value) that hold for every language, and <Language Name="..."> elements holding items of
 * that language, which are looked up first.
 * The launcher is the program named by WS_LAUNCHER, run with the URL and the open mode. */
#include <iconv.h>
#include <spawn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <uchar.h>
#include <libxml/parser.h>
#include <libxml/tree.h>

typedef int BOOL;
#define TRUE 1
#define FALSE 0
#define LANGUAGE_NAME 0

extern char **environ;

static xmlDocPtr loaded;

/* A UTF-8 copy of a UTF-16 string, or NULL for NULL; the caller frees it. */
static char *to_utf8(const char16_t *text)
{
    if (!text)
        return NULL;
    size_t length = 0;
    while (text[length])
        length++;
    size_t in_left = length * sizeof(char16_t), out_left = length * 3;
    char *utf8 = calloc(out_left + 1, 1), *in = (char *)text, *out = utf8;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &in_left, &out, &out_left);
    iconv_close(cd);
    return utf8;
}

/* Copies UTF-8 text into a UTF-16 buffer of size characters, cut to fit and terminated. */
static void copy_utf16(char16_t *buffer, long size, const char *text)
{
    if (!buffer || size <= 0)
        return;
    char *in = (char *)text, *out = (char *)buffer;
    size_t in_left = strlen(text), out_left = (size - 1) * sizeof(char16_t);
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    iconv(cd, &in, &in_left, &out, &out_left);
    iconv_close(cd);
    *(char16_t *)out = 0;
}

static int is_element(xmlNodePtr node, const char *name)
{
    return node->type == XML_ELEMENT_NODE && xmlStrcmp(node->name, BAD_CAST name) == 0;
}

static int has_name(xmlNodePtr node, const char *name)
{
    xmlChar *attribute = xmlGetProp(node, BAD_CAST "Name");
    int same = attribute && strcmp((char *)attribute, name) == 0;
    xmlFree(attribute);
    return same;
}

/* Copies an attribute of node into a UTF-16 buffer, empty when it is missing. */
static void copy_attribute(xmlNodePtr node, const char *attribute, char16_t *buffer, long size)
{
    xmlChar *value = xmlGetProp(node, BAD_CAST attribute);
    copy_utf16(buffer, size, value ? (char *)value : "");
    xmlFree(value);
}

static xmlNodePtr find_child_item(xmlNodePtr parent, const char *name)
{
    for (xmlNodePtr child = parent->children; child; child = child->next)
        if ((is_element(child, "Setting") || is_element(child, "URL")) && has_name(child, name))
            return child;
    return NULL;
}

/* The language's own item, else the one for every language; NULL when there is none. */
static xmlNodePtr find_item(const char16_t *name, const char16_t *language)
{
    if (!loaded || !name)
        return NULL;
    char *item_name = to_utf8(name), *language_name = to_utf8(language);
    xmlNodePtr root = xmlDocGetRootElement(loaded), item = NULL;
    for (xmlNodePtr child = root->children; child && language_name && !item; child = child->next)
        if (is_element(child, "Language") && has_name(child, language_name))
            item = find_child_item(child, item_name);
    if (!item)
        item = find_child_item(root, item_name);
    free(item_name);
    free(language_name);
    return item;
}

BOOL LoadCustomizeXMLFileW(const char16_t *fileName)
{
    char *path = to_utf8(fileName);
    xmlDocPtr doc = path ? xmlReadFile(path, NULL, XML_PARSE_NONET | XML_PARSE_NOERROR | XML_PARSE_NOWARNING) : NULL;
    free(path);
    xmlNodePtr root = xmlDocGetRootElement(doc);
    if (!root || xmlStrcmp(root->name, BAD_CAST "Customize") != 0) {
        xmlFreeDoc(doc);
        return FALSE;
    }
    xmlFreeDoc(loaded);
    loaded = doc;
    return TRUE;
}

BOOL ReadCustomizeInfoW(const char16_t *name, const char16_t *language, char16_t *value,
                        long valueSize, char16_t *type, long typeSize)
{
    xmlNodePtr item = find_item(name, language);
    if (!item)
        return FALSE;
    copy_attribute(item, "Value", value, valueSize);
    if (typeSize > 0)
        copy_utf16(type, typeSize, (const char *)item->name);
    return TRUE;
}

BOOL ReadCustomizeBoolInfoW(const char16_t *name, const char16_t *language)
{
    xmlNodePtr item = find_item(name, language);
    xmlChar *value = item ? xmlGetProp(item, BAD_CAST "Value") : NULL;
    BOOL yes = value && (xmlStrcasecmp(value, BAD_CAST "1") == 0 ||
                         xmlStrcasecmp(value, BAD_CAST "true") == 0 ||
                         xmlStrcasecmp(value, BAD_CAST "yes") == 0);
    xmlFree(value);
    return yes;
}

/* An enumerator is the next node to look at; only language names are enumerated. */
void *CustomizeNameEnumeratorW(int entorType, const char16_t *valueType, const char16_t *language)
{
    xmlNodePtr *next = malloc(sizeof *next);
    (void)valueType;
    (void)language;
    *next = entorType == LANGUAGE_NAME && loaded ? xmlDocGetRootElement(loaded)->children : NULL;
    return next;
}

BOOL EnumerateCustomizeNameW(void *enumerator, char16_t *value, long valueSize)
{
    xmlNodePtr *next = enumerator;
    while (*next && !is_element(*next, "Language"))
        *next = (*next)->next;
    if (!*next)
        return FALSE;
    copy_attribute(*next, "Name", value, valueSize);
    *next = (*next)->next;
    return TRUE;
}

void ReleaseCustomizeNameEnumerator(void *enumerator)
{
    free(enumerator);
}

/* The launcher: runs WS_LAUNCHER with the URL and the mode (0 shown, 1 hidden jump) and
 * waits for it; TRUE when it exits 0. */
BOOL WSOpenURLW(const char16_t *strURL, int nOpenMode)
{
    const char *launcher = getenv("WS_LAUNCHER");
    if (!launcher || !strURL)
        return FALSE;
    char *url = to_utf8(strURL), mode[12];
    snprintf(mode, sizeof mode, "%d", nOpenMode);
    char *argv[] = { (char *)launcher, url, mode, NULL };
    pid_t pid;
    int status = 0;
    BOOL ran = posix_spawnp(&pid, launcher, NULL, NULL, argv, environ) == 0 &&
               waitpid(pid, &status, 0) == pid;
    free(url);
    return ran && WIFEXITED(status) && WEXITSTATUS(status) == 0;
}
