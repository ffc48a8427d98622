using System.Collections.ObjectModel;

namespace DalviTra
{
    /// <summary>One phrase: a row of recorded notes.</summary>
    public class RowMusicNoteModel
    {
        public int Row { get; set; }

        public ObservableCollection<MusicNoteModel> MusicNote { get; set; } = new ObservableCollection<MusicNoteModel>();
    }
}
