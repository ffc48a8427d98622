using System;

namespace DalviTra.MusicEditor
{
    /// <summary>
    /// A MIDI note number and its key name: letter, "d" for sharp, octave (C4 = 60, "Fd3" = 54).
    /// </summary>
    public class MidiNote
    {
        static readonly string[] Names = { "C", "Cd", "D", "Dd", "E", "F", "Fd", "G", "Gd", "A", "Ad", "B" };

        public int Id { get; private set; }

        public string Name { get; private set; }

        public MidiNote(int id)
        {
            Id = id;
            Name = Names[id % 12] + (id / 12 - 1);
        }

        public MidiNote(string name)
        {
            var octaveAt = name.IndexOfAny("-0123456789".ToCharArray());
            var pitch = Array.IndexOf(Names, name.Substring(0, octaveAt));
            Id = (int.Parse(name.Substring(octaveAt)) + 1) * 12 + pitch;
            Name = name;
        }
    }
}
