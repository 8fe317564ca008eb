/*
 * Stand-in for WinVerifyTrust of Windows' wintrust.dll, for running the library under Mono where
 * wintrust is absent. Mapped by Evberen.XO.Utility.dll.config. The Authenticode check of the file
 * named by WINTRUST_DATA/WINTRUST_FILE_INFO is handed to osslsigncode ("osslsigncode verify");
 * the CA file it trusts is EVBEREN_WINTRUST_CAFILE when that is set, else osslsigncode's default.
 * Answers 0 only for a verified signature, else the TRUST_E_* code that fits.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

#define TRUST_E_SUBJECT_FORM_UNKNOWN 0x800B0003u
#define TRUST_E_NOSIGNATURE 0x800B0100u
#define CERT_E_UNTRUSTEDROOT 0x800B0109u
#define TRUST_E_FAIL 0x800B010Bu
#define TRUST_E_BAD_DIGEST 0x80096010u
#define WTD_CHOICE_FILE 1

typedef struct {
    uint32_t cbStruct;
    const char *pcwszFilePath; /* Mono marshals LPTStr as UTF-8 outside Windows. */
    void *hFile;
    void *pgKnownSubject;
} WINTRUST_FILE_INFO;

typedef struct {
    uint32_t cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    uint32_t dwUIChoice;
    uint32_t fdwRevocationChecks;
    uint32_t dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
} WINTRUST_DATA;

/* Runs osslsigncode verify on the file and collects what it prints; returns its exit status. */
static int verify(const char *path, char *output, size_t size)
{
    int channel[2], status = -1;
    size_t length = 0;
    ssize_t got;
    pid_t child;
    const char *caFile = getenv("EVBEREN_WINTRUST_CAFILE");

    if (pipe(channel) != 0) return -1;
    child = fork();
    if (child == 0) {
        dup2(channel[1], 1);
        dup2(channel[1], 2);
        close(channel[0]);
        close(channel[1]);
        if (caFile && *caFile)
            execlp("osslsigncode", "osslsigncode", "verify", "-in", path, "-CAfile", caFile, (char *)NULL);
        else
            execlp("osslsigncode", "osslsigncode", "verify", "-in", path, (char *)NULL);
        _exit(127);
    }
    close(channel[1]);
    while (length < size - 1 && (got = read(channel[0], output + length, size - 1 - length)) > 0)
        length += got;
    output[length] = '\0';
    /* Drains what does not fit so the child never blocks on a full pipe. */
    { char rest[4096]; while (read(channel[0], rest, sizeof rest) > 0) {} }
    close(channel[0]);
    if (child < 0 || waitpid(child, &status, 0) < 0) return -1;
    return WIFEXITED(status) ? WEXITSTATUS(status) : -1;
}

uint32_t WinVerifyTrust(void *hwnd, void *actionId, WINTRUST_DATA *data)
{
    static char output[65536];
    int status;

    (void)hwnd;
    (void)actionId;
    if (!data || data->dwUnionChoice != WTD_CHOICE_FILE || !data->pFile || !data->pFile->pcwszFilePath)
        return TRUST_E_SUBJECT_FORM_UNKNOWN;
    if (access(data->pFile->pcwszFilePath, R_OK) != 0) return TRUST_E_SUBJECT_FORM_UNKNOWN;

    status = verify(data->pFile->pcwszFilePath, output, sizeof output);
    if (status == 0 && strstr(output, "Signature verification: ok")) return 0;
    if (strstr(output, "unsupported input file type")) return TRUST_E_SUBJECT_FORM_UNKNOWN;
    if (strstr(output, "Unable to extract existing signature") || strstr(output, "No signature found"))
        return TRUST_E_NOSIGNATURE;
    if (strstr(output, "MISMATCH")) return TRUST_E_BAD_DIGEST;
    if (strstr(output, "unable to get local issuer certificate") || strstr(output, "self-signed certificate")
        || strstr(output, "Failed signing certificate chain"))
        return CERT_E_UNTRUSTEDROOT;
    return TRUST_E_FAIL;
}
