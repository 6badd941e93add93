/*
 * Stand-in for Windows' user32 SendMessage, for running under Mono on Linux.
 * Mono answers user32 with 0, so ListViewEx would never learn its column order.
 * This answers LVM_GETCOLUMNORDERARRAY with the columns in their own order
 * (0..n-1 for the n asked for) and returns 1; every other message returns 0.
 */
#include <stdint.h>

#define LVM_GETCOLUMNORDERARRAY (0x1000 + 59)

intptr_t SendMessage(void *window, int message, intptr_t wParam, intptr_t lParam)
{
    (void)window;
    if (message != LVM_GETCOLUMNORDERARRAY || lParam == 0)
        return 0;
    int32_t *order = (int32_t *)lParam;
    for (intptr_t i = 0; i < wParam; i++)
        order[i] = (int32_t)i;
    return 1;
}
