/*
 * A stand-in for the Windows desktop's SystemParametersInfo (user32.dll), not Windows code: the game
 * calls it to set the desktop wallpaper (CWallpaperController). Built into libuser32.so beside the
 * host, where Mono resolves DllImport("user32.dll") to it; Mono passes the string as UTF-8.
 * It knows only SPI_SETDESKWALLPAPER: when the image file exists, it records its path as the desktop
 * wallpaper in $HOME/.wallpaper and returns nonzero (success); otherwise it returns 0 and changes nothing.
 */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

#define SPI_SETDESKWALLPAPER 20

int SystemParametersInfo(unsigned int action, unsigned int uParam, const char *vParam, unsigned int winIni)
{
    (void)uParam;
    (void)winIni;
    const char *home = getenv("HOME");
    if (action != SPI_SETDESKWALLPAPER || vParam == NULL || home == NULL || access(vParam, R_OK) != 0)
        return 0;
    char record[4096];
    snprintf(record, sizeof record, "%s/.wallpaper", home);
    FILE *f = fopen(record, "w");
    if (f == NULL)
        return 0;
    fprintf(f, "%s\n", vParam);
    return fclose(f) == 0;
}
