/*
 * Only Theme raises PropertyChanged; MusicNoteIds and IsStudyMode are plain properties, so nothing
 * is told when they change.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace DalviTra
{
    /// <summary>The keyboard's state, saved on its shape.</summary>
    public class MusicKeyboardShapeExtStyle : ObservableObject
    {
        private MusicKeyboardTheme _theme;
        public MusicKeyboardTheme Theme
        {
            get { return _theme; }
            set { Set(ref _theme, value); }
        }

        public List<int> MusicNoteIds { get; set; } = new List<int>();

        public bool IsStudyMode { get; set; }
    }
}
