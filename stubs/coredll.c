/* Stand-in for the device's system library coredll.dll, which only the Windows CE device has.
 * It holds the two functions that src/NativeMethods.cs calls, so that the library runs here. */
#include <spawn.h>
#include <stdio.h>
#include <sys/types.h>
#include <wordexp.h>

extern char **environ;

struct ProcessInfo
{
	void *hProcess;
	void *hThread;
	int ProcessId;
	int ThreadId;
};

/* There is no device idle timer here: each reset is shown on standard error. */
void SystemIdleTimerReset(void)
{
	fprintf(stderr, "coredll stand-in: SystemIdleTimerReset: idle timer reset\n");
}

/* Starts imageName, searched on PATH, with cmdLine split into its arguments as a shell would split it,
 * running no command in it; does not wait. Returns nonzero when the program started, 0 when it could not. */
int CreateProcess(const char *imageName, const char *cmdLine, void *lpProcessAttributes, void *lpThreadAttributes,
	int boolInheritHandles, int dwCreationFlags, void *lpEnvironment, void *lpszCurrentDir,
	unsigned char *si, struct ProcessInfo *pi)
{
	wordexp_t words;
	pid_t pid;
	int failed;

	/* One free slot at the front of the word list takes the program's name as argv[0]. */
	words.we_offs = 1;
	if (wordexp(cmdLine ? cmdLine : "", &words, WRDE_NOCMD | WRDE_DOOFFS) != 0)
		return 0;
	words.we_wordv[0] = (char *)imageName;
	failed = posix_spawnp(&pid, imageName, NULL, NULL, words.we_wordv, environ);
	wordfree(&words);
	if (failed)
		return 0;
	pi->hProcess = (void *)(long)pid;
	pi->ProcessId = pid;
	return 1;
}
