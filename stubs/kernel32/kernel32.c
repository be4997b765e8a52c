/*
 * A stand-in for Windows' kernel32.dll so the program runs under Mono: libkernel32.so exports the
 * two entries the program calls. Mono finds it through the dllmap in ImageTool.exe.config.
 * FreeConsole: a Mono process has no console of its own to detach, so there is nothing to do.
 * SetCommMask: Mono's serial port raises no comm events to mask, so the mask is accepted as is.
 */
int FreeConsole(void)
{
	return 1;
}

int SetCommMask(void *handle, int mask)
{
	(void)handle;
	(void)mask;
	return 1;
}
