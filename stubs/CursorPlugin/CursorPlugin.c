/* Stand-in for the native CursorPlugin (a device: the system's hardware cursor).
   There is no display here: it keeps the cursors it is given and which one is current. */
#include <string.h>

#define MAX_CURSORS 64
static char paths[MAX_CURSORS][512];
static int current = -1;

void InitializeCursor(int id, const char *path)
{
    if (id < 0 || id >= MAX_CURSORS || path == 0) return;
    strncpy(paths[id], path, sizeof(paths[id]) - 1);
}

void SetCurrentCursor(int id)
{
    if (id >= 0 && id < MAX_CURSORS && paths[id][0]) current = id;
}

/* The path of the cursor shown (what the player sees), or none before one is set. */
const char *CurrentCursor(void)
{
    return current >= 0 ? paths[current] : 0;
}
