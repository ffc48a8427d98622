/*
 * Tests with xUnit how MidiNote maps names to ids and back, and how MusicNoteModel derives staff
 * height, spelling and octave dots from a MidiNote and a flag.
 */
using DalviTra;
using DalviTra.MusicEditor;
using Xunit;

namespace Tests
{
    public class NoteRulesTests
    {
        /// <summary>
        /// Each row is checked both ways; C4 is 60 and B3, one below, is 59.
        /// </summary>
        [Theory]
        [InlineData("C4", 60)]
        [InlineData("Fd3", 54)]
        [InlineData("B3", 59)]
        [InlineData("E6", 88)]
        public void MidiNote_NamesAndIdsGoBothWays(string name, int id)
        {
            Assert.Equal(id, new MidiNote(name).Id);
            Assert.Equal(name, new MidiNote(id).Name);
        }

        /// <summary>
        /// Y drops 10 per staff step up from zero, at C4 on the high clef and E2 on the low: E6 is
        /// 16 steps above C4, so -160.
        /// </summary>
        [Theory]
        [InlineData("C4", false, 0)]
        [InlineData("F3", false, 40)]
        [InlineData("E6", false, -160)]
        [InlineData("E2", true, 0)]
        [InlineData("A3", true, -100)]
        public void MusicNoteModel_YFollowsTheClef(string name, bool isLowClef, double y)
        {
            var note = new MusicNoteModel(new MidiNote(name), false) { IsLowClef = isLowClef };

            Assert.Equal(y, note.Y);
            Assert.Equal("", note.Misc);
            Assert.False(note.IsBlackKey);
        }

        [Fact]
        public void MusicNoteModel_SpellsABlackKeyWithASharpOrAFlat()
        {
            var sharp = new MusicNoteModel(new MidiNote("Cd4"), false);
            // The second argument picks the spelling, changing Y, Misc and Number but not KeyName.
            var flat = new MusicNoteModel(new MidiNote("Cd4"), true);

            Assert.True(sharp.IsBlackKey);
            Assert.Equal("Cd4", flat.KeyName);
            Assert.Equal(0, sharp.Y);
            Assert.Equal("\uE262", sharp.Misc);
            Assert.Equal(-10, flat.Y);
            Assert.Equal("\uE260", flat.Misc);
            Assert.Equal(1, sharp.Number);
            Assert.Equal(2, flat.Number);
        }

        /// <summary>
        /// C6 is two octaves above C4 and F2 two below, so each gets two dots.
        /// </summary>
        [Theory]
        [InlineData("C4", 0, 0)]
        [InlineData("B3", 0, 1)]
        [InlineData("C6", 2, 0)]
        [InlineData("F2", 0, 2)]
        public void MusicNoteModel_DotsCountOctavesFromTheFourth(string name, int up, int down)
        {
            var note = new MusicNoteModel(new MidiNote(name), false);

            Assert.Equal(up, note.DotU.Count);
            Assert.Equal(down, note.DotD.Count);
        }
    }
}
