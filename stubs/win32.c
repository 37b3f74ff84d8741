/*
 * Stand-in for the Windows calls of user32 and shell32 that the extension and the stand-in
 * Explorer use; built into libuser32.so and libshell32.so, which Mono loads for
 * DllImport("user32") and DllImport("shell32").
 *
 * A drop handle points at NUL-ended names ended by an empty name. A menu handle is, as on Windows,
 * a pointer-sized value: here the address of the menu that CreatePopupMenu made.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MF_BYPOSITION 0x400

typedef struct { uintptr_t id; char *text; } ITEM;
typedef struct { int count; ITEM *items; } MENU;
typedef MENU *HMENU;

static MENU **menus;
static int menu_count;

/* Copies text into buffer, cut to max - 1 characters and NUL-ended; returns the length copied. */
static size_t copy_text(const char *text, char *buffer, intptr_t max)
{
    size_t len = strlen(text);
    if (len > (size_t)max - 1)
        len = max - 1;
    memcpy(buffer, text, len);
    buffer[len] = 0;
    return len;
}

/* Index 0xFFFFFFFF gives the count of names; a null buffer gives the length of name iFile. */
unsigned DragQueryFile(uintptr_t hDrop, uintptr_t iFile, char *buffer, intptr_t cch)
{
    const char *name = (const char *)hDrop;
    unsigned n = 0;
    for (; *name && n != (unsigned)iFile; n++)
        name += strlen(name) + 1;
    if ((unsigned)iFile == 0xFFFFFFFF)
        return n;
    if (!buffer || !*name)
        return strlen(name);
    return cch <= 0 ? 0 : copy_text(name, buffer, cch);
}

HMENU CreatePopupMenu(void)
{
    MENU *menu = calloc(1, sizeof *menu);
    menus = realloc(menus, (menu_count + 1) * sizeof *menus);
    menus[menu_count++] = menu;
    return menu;
}

/* The menu of a handle that CreatePopupMenu gave; NULL for any other value. */
static MENU *menu_of(HMENU hmenu)
{
    int i;
    for (i = 0; i < menu_count; i++)
        if (menus[i] == hmenu)
            return hmenu;
    return NULL;
}

/* The index of an entry, by position or by command id; -1 when there is none. */
static int item_index(MENU *menu, uintptr_t position, unsigned flags)
{
    int i;
    if (flags & MF_BYPOSITION)
        return position < (uintptr_t)menu->count ? (int)position : -1;
    for (i = 0; i < menu->count; i++)
        if (menu->items[i].id == position)
            return i;
    return -1;
}

int InsertMenu(HMENU hmenu, intptr_t position, unsigned flags, uintptr_t id, const char *text)
{
    MENU *menu = menu_of(hmenu);
    int at;
    if (!menu)
        return 0;
    at = item_index(menu, position, flags);
    if (at < 0)
    {
        if (!(flags & MF_BYPOSITION))
            return 0;
        at = menu->count;
    }
    menu->items = realloc(menu->items, (menu->count + 1) * sizeof *menu->items);
    memmove(&menu->items[at + 1], &menu->items[at], (menu->count - at) * sizeof *menu->items);
    menu->items[at].id = id;
    menu->items[at].text = strdup(text ? text : "");
    menu->count++;
    return 1;
}

int GetMenuItemCount(HMENU hmenu)
{
    MENU *menu = menu_of(hmenu);
    return menu ? menu->count : -1;
}

int GetMenuString(HMENU hmenu, intptr_t position, char *text, intptr_t max, uintptr_t flags)
{
    MENU *menu = menu_of(hmenu);
    int at = menu ? item_index(menu, position, flags) : -1;
    if (at < 0)
        return 0;
    if (!text || max <= 0)
        return strlen(menu->items[at].text);
    return copy_text(menu->items[at].text, text, max);
}

int GetMenuItemID(HMENU hmenu, intptr_t position)
{
    MENU *menu = menu_of(hmenu);
    int at = menu ? item_index(menu, position, MF_BYPOSITION) : -1;
    return at < 0 ? -1 : (int)menu->items[at].id;
}
