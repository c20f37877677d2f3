/* Stand-in for aeroStyle-dll.dll, the maker's native licence checker, which can't be had.
 * Built as libaeroStyle-dll.so for StyleChecker's DllImport. It always refuses: CheckStyle
 * never writes the answer that StyleChecker.CheckStyle accepts, whatever it is given. */
#include <stdio.h>
#include <string.h>

/* Refuses every check: the result buffer is left as the caller filled it. */
int CheckStyle(const char *licfullpath, const char *md5, char *xmlstyle, int xmlbufsize, int checktype)
{
    (void)licfullpath; (void)md5; (void)xmlstyle; (void)xmlbufsize; (void)checktype;
    return 0;
}

/* Writes a local style (a fingerprint of the given path: FNV-1a, 64 bits, in hex)
 * of at most xmlsize - 1 characters into xmlstyle. */
int CreateLocalStyle(const char *path, char *xmlstyle, int xmlsize)
{
    unsigned long long hash = 1469598103934665603ULL;
    const unsigned char *p;
    char text[17];

    if (path == NULL || xmlstyle == NULL || xmlsize <= 0)
        return 0;
    for (p = (const unsigned char *)path; *p; p++) {
        hash ^= *p;
        hash *= 1099511628211ULL;
    }
    snprintf(text, sizeof text, "%016llx", hash);
    snprintf(xmlstyle, (size_t)xmlsize, "%s", text);
    return (int)strlen(xmlstyle);
}
