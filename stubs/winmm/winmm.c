/* Stands in for Windows' MIDI output (winmm.dll) on Linux runs: built into libwinmm.so, it plays
   nothing, prints each message it receives on standard error and keeps which notes sound. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>

static int handle = 1;
static char sounding[128];

unsigned int midiOutOpen(intptr_t *out, unsigned int device, intptr_t callback, intptr_t instance, unsigned int flags)
{
    *out = (intptr_t)&handle;
    fprintf(stderr, "midiOutOpen device %u\n", device);
    return 0;
}

unsigned int midiOutShortMsg(intptr_t out, unsigned int message)
{
    unsigned int kind = message & 0xF0, data1 = (message >> 8) & 0x7F, data2 = (message >> 16) & 0x7F;
    fprintf(stderr, "midiOutShortMsg status %02X data %u %u\n", message & 0xFF, data1, data2);
    if (kind == 0x90 || kind == 0x80)
        sounding[data1] = kind == 0x90 && data2 > 0;
    if (kind == 0xB0 && data1 == 123)
        memset(sounding, 0, sizeof sounding);
    return 0;
}

unsigned int midiOutReset(intptr_t out)
{
    fprintf(stderr, "midiOutReset\n");
    memset(sounding, 0, sizeof sounding);
    return 0;
}

unsigned int midiOutClose(intptr_t out)
{
    fprintf(stderr, "midiOutClose\n");
    return 0;
}

/* Not part of winmm: the tests ask it how many notes still sound. */
int midiOutSoundingNotes(void)
{
    int count = 0;
    for (int note = 0; note < 128; note++)
        count += sounding[note];
    return count;
}
