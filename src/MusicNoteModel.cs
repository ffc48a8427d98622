using System;
using System.Collections.Generic;
using System.Linq;
using DalviTra.MusicEditor;
using GalaSoft.MvvmLight;

namespace DalviTra
{
    /// <summary>
    /// A note as the staff and the numbered notation show it. Y is its staff position, 10 per line
    /// or space and up negative: C4 is 0 in the treble clef, E2 in the bass clef.
    /// </summary>
    public class MusicNoteModel : ObservableObject
    {
        /// <summary>The letter step (C = 0 to B = 6) of each white key in an octave.</summary>
        static readonly int[] Steps = { 0, -1, 1, -1, 2, 3, -1, 4, -1, 5, -1, 6 };

        /// <summary>The letter steps from octave -1 of the white key the note is written on.</summary>
        readonly int step;

        /// <param name="isFlat">A black key is written on the upper white key with a flat (true)
        /// or on the lower one with a sharp (false).</param>
        public MusicNoteModel(MidiNote midiNote, bool isFlat)
        {
            MidiNote = midiNote;
            IsBlackKey = Steps[midiNote.Id % 12] < 0;
            var white = IsBlackKey ? (isFlat ? midiNote.Id + 1 : midiNote.Id - 1) : midiNote.Id;
            step = white / 12 * 7 + Steps[white % 12];
            Number = Steps[white % 12] + 1;
            Misc = IsBlackKey ? (isFlat ? "\uE260" : "\uE262") : "";
            var octave = white / 12 - 1;
            DotU = Enumerable.Range(0, Math.Max(0, octave - 4)).ToList();
            DotD = Enumerable.Range(0, Math.Max(0, 4 - octave)).ToList();
        }

        public MidiNote MidiNote { get; private set; }

        public string KeyName
        {
            get { return MidiNote.Name; }
        }

        public bool IsBlackKey { get; private set; }

        public bool IsLowClef { get; set; }

        public int Row { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public double Y
        {
            get { return ((IsLowClef ? 23 : 35) - step) * 10; }
        }

        /// <summary>A quarter note, its stem down from the middle line up.</summary>
        public string Symbol
        {
            get { return Y <= -60 ? "\uE1D6" : "\uE1D5"; }
        }

        /// <summary>The sharp or flat, empty on a white key.</summary>
        public string Misc { get; private set; }

        /// <summary>The numbered-notation digit, 1 (C) to 7 (B).</summary>
        public int Number { get; private set; }

        /// <summary>Numbered-notation dots: one above per octave over the 4th.</summary>
        public List<int> DotU { get; private set; }

        /// <summary>Numbered-notation dots: one below per octave under the 4th.</summary>
        public List<int> DotD { get; private set; }
    }
}
