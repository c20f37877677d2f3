/* Stand-in for aeroSign-dll.dll, the maker's native directory encryption, which can't be had.
 * Built as libaeroSign-dll.so for DirectorySigner's DllImport. EncryptDirFiles and
 * DecryptDirFiles XOR each file's bytes with the hash word, so decrypting after
 * encrypting gives back the same bytes. */
#include <dirent.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

static int CryptFile(const char *file, const char *word, size_t wordLen, long cryptLen)
{
    FILE *f = fopen(file, "r+b");
    long pos = 0;
    int c;

    if (f == NULL)
        return 0;
    while ((cryptLen <= 0 || pos < cryptLen) && (c = fgetc(f)) != EOF) {
        fseek(f, pos, SEEK_SET);
        fputc(c ^ (unsigned char)word[pos % wordLen], f);
        pos++;
        fseek(f, pos, SEEK_SET);
    }
    fclose(f);
    return 1;
}

/* Crypts every file of dir (and of its sub-folders when searchSub); returns the number of files. */
static int CryptDir(const char *dir, const char *word, size_t wordLen, long cryptLen, int searchSub)
{
    DIR *d = opendir(dir);
    struct dirent *entry;
    struct stat st;
    char path[4096];
    int count = 0;

    if (d == NULL)
        return 0;
    while ((entry = readdir(d)) != NULL) {
        if (strcmp(entry->d_name, ".") == 0 || strcmp(entry->d_name, "..") == 0)
            continue;
        snprintf(path, sizeof path, "%s/%s", dir, entry->d_name);
        if (stat(path, &st) != 0)
            continue;
        if (S_ISREG(st.st_mode))
            count += CryptFile(path, word, wordLen, cryptLen);
        else if (S_ISDIR(st.st_mode) && searchSub)
            count += CryptDir(path, word, wordLen, cryptLen, searchSub);
    }
    closedir(d);
    return count;
}

static int Crypt(const char *dir, const char *hashword, int hashwordLen, int cryptLen, int searchSub)
{
    size_t wordLen;

    if (dir == NULL || hashword == NULL)
        return 0;
    wordLen = strlen(hashword);
    if (hashwordLen > 0 && (size_t)hashwordLen < wordLen)
        wordLen = (size_t)hashwordLen;
    if (wordLen == 0)
        return 0;
    return CryptDir(dir, hashword, wordLen, cryptLen, searchSub);
}

int EncryptDirFiles(const char *dir, const char *hashword, int hashwordLen, int cryptLen,
                    char *signature, int signatureSize, int searchSubDirectory)
{
    (void)signature; (void)signatureSize;
    return Crypt(dir, hashword, hashwordLen, cryptLen, searchSubDirectory);
}

int DecryptDirFiles(const char *dir, const char *hashword, int hashwordLen, int cryptLen,
                    char *signature, int signatureSize, int searchSubDirectory)
{
    (void)signature; (void)signatureSize;
    return Crypt(dir, hashword, hashwordLen, cryptLen, searchSubDirectory);
}
