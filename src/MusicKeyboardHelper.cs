using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DalviTra
{
    public static class MusicKeyboardHelper
    {
        public static List<int> GetMusicNoteIds(IEnumerable<RowMusicNoteModel> rows)
        {
            return rows.SelectMany(row => row.MusicNote).Select(note => note.MidiNote.Id).ToList();
        }

        /// <summary>Splits the list into consecutive groups of n; the last may be shorter.</summary>
        public static List<List<T>> GroupList<T>(this List<T> list, int n)
        {
            var groups = new List<List<T>>();
            for (int i = 0; i < list.Count; i += n)
            {
                groups.Add(list.GetRange(i, Math.Min(n, list.Count - i)));
            }
            return groups;
        }

        /// <summary>A ledger line at canvas top y + startH.</summary>
        public static FrameworkElement GetStaff(double y, double startH, double width)
        {
            var line = new Rectangle { Width = width, Height = 1, Fill = Brushes.Black };
            Canvas.SetTop(line, y + startH);
            return line;
        }

        public static FrameworkElement GetBravura(string text, double size, Thickness margin)
        {
            return new TextBlock { Text = text, FontFamily = new FontFamily("Bravura"), FontSize = size, Margin = margin };
        }

        /// <summary>At size 80 a staff space of the font is 20, as in MusicNoteModel.Y.</summary>
        public static FrameworkElement GetBravura(string text, Thickness margin)
        {
            return GetBravura(text, 80, margin);
        }
    }
}
