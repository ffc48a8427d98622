/* Stands in for Windows' MIDI output (winmm.dll) on Linux runs: built into libwinmm.so, it plays
   nothing and prints each message it receives on standard error. */
#include <stdio.h>
#include <stdint.h>

static int handle = 1;

unsigned int midiOutOpen(intptr_t *out, unsigned int device, intptr_t callback, intptr_t instance, unsigned int flags)
{
    *out = (intptr_t)&handle;
    fprintf(stderr, "midiOutOpen device %u\n", device);
    return 0;
}

unsigned int midiOutShortMsg(intptr_t out, unsigned int message)
{
    fprintf(stderr, "midiOutShortMsg status %02X data %u %u\n", message & 0xFF, (message >> 8) & 0x7F, (message >> 16) & 0x7F);
    return 0;
}

unsigned int midiOutReset(intptr_t out)
{
    fprintf(stderr, "midiOutReset\n");
    return 0;
}

unsigned int midiOutClose(intptr_t out)
{
    fprintf(stderr, "midiOutClose\n");
    return 0;
}
