/*
 * Sends winmm short messages to MIDI output device 0, which the constructor opens and the
 * finalizer closes. Each message packs the status byte in bits 0–7, the first data byte in bits
 * 8–15 and the second in bits 16–23. A low status nibble of 0 selects channel 1.
 */
using System;
using System.Runtime.InteropServices;

namespace DalviTra.MusicEditor
{
    /// <summary>
    /// Plays notes on channel 1 of Windows' MIDI output device 0.
    /// </summary>
    public class MidiPlayer
    {
        [DllImport("winmm.dll")]
        static extern int midiOutOpen(out IntPtr handle, int deviceId, IntPtr callback, IntPtr instance, int flags);

        [DllImport("winmm.dll")]
        static extern int midiOutShortMsg(IntPtr handle, int message);

        [DllImport("winmm.dll")]
        static extern int midiOutReset(IntPtr handle);

        [DllImport("winmm.dll")]
        static extern int midiOutClose(IntPtr handle);

        readonly IntPtr handle;

        public MidiPlayer()
        {
            midiOutOpen(out handle, 0, IntPtr.Zero, IntPtr.Zero, 0);
        }

        ~MidiPlayer()
        {
            midiOutClose(handle);
        }

        /// <summary>Program change to a General MIDI instrument (0 is the piano).</summary>
        public void SetInstrument(int program)
        {
            // Shift binds tighter than |, so program 5 gives 0x05C0.
            midiOutShortMsg(handle, 0xC0 | program << 8);
        }

        public void PlayTone(MidiNote note)
        {
            // Note on at velocity 127: C4 (60) gives 0x7F3C90.
            midiOutShortMsg(handle, 0x90 | note.Id << 8 | 0x7F << 16);
        }

        public void StopTone(MidiNote note)
        {
            midiOutShortMsg(handle, 0x80 | note.Id << 8);
        }

        /// <summary>All notes off: silences whatever still sounds.</summary>
        public void StopTone()
        {
            // Control change 123, all notes off: 0x7BB0.
            midiOutShortMsg(handle, 0xB0 | 123 << 8);
        }

        public void Stop()
        {
            StopTone();
        }

        public void Clear()
        {
            // midiOutReset turns off every note on every channel.
            midiOutReset(handle);
        }
    }
}
