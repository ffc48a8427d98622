/*
 * Places a note element vertically and prepares ledger-line data for it. Setting Note runs
 * DrawNote from the coercion callback. DrawNote moves the note START_H below the model's Y and
 * calls DrawStaff with that canvas position. DrawStaff clears and refills the upper and lower
 * ledger lists with one glyph string per line, and moves ToTopU up for each upper line. A null
 * model leaves the position, lists and ToTopU as they were.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DalviTra.ShapeBase;

namespace DalviTra
{
    /// <summary>
    /// MusicNote.xaml 的交互逻辑
    /// </summary>
    public partial class MusicNote : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(MusicNoteModel), typeof(MusicNote),
                new PropertyMetadata
                {
                    DefaultValue = null,
                    CoerceValueCallback = (d, baseValue) =>
                    {
                        MusicNote item = (MusicNote)d;
                        var value = (MusicNoteModel)baseValue;
                        item.DrawNote(value);
                        return value;
                    }
                }
            );

        public MusicNoteModel Note
        {
            get { return (MusicNoteModel)GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Set<T>(ref T field, T newValue, string propertyName)
        {
            field = newValue;
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// DrawStaff clears and refills this collection in place rather than replacing it, so
        /// anything bound to it sees collection-change events and the setter is not used.
        /// </summary>
        private ObservableCollection<string> _staffListU = new ObservableCollection<string>();
        public ObservableCollection<string> StaffListU
        {
            get { return _staffListU; }
            set { Set(ref _staffListU , value, nameof(StaffListU)); }
        }

        private ObservableCollection<string> _staffListD = new ObservableCollection<string>();
        public ObservableCollection<string> StaffListD
        {
            get { return _staffListD; }
            set { Set(ref _staffListD, value, nameof(StaffListD)); }
        }

        /// <summary>
        /// Only changed when at least one upper line is drawn; otherwise it keeps its last value.
        /// </summary>
        private double _toTopU = 25;
        public double ToTopU
        {
            get { return _toTopU; }
            set { Set(ref _toTopU, value, nameof(ToTopU)); }
        }

        /// <summary>
        /// This class never changes this value, so the lower lines stay at this fixed offset.
        /// </summary>
        private double _toTopD = 95;
        public double ToTopD
        {
            get { return _toTopD; }
            set { Set(ref _toTopD, value, nameof(ToTopD)); }
        }

        public MusicNote()
        {
            InitializeComponent();
        }

        private const int START_H = 95;

        
        private void DrawNote(MusicNoteModel model)
        {
            if (model == null)
            {
                return;
            }

            // The y given to DrawStaff is this canvas position, not the model's Y; e.g. model Y
            // -120 gives -25, which yields one upper line.
            double noteY = model.Y + START_H;
            Canvas.SetTop(note, noteY);

            DrawStaff(noteY, START_H, 10);
        }

        private void DrawStaff(double y, int startH, int noteH)
        {
            //上加线
            StaffListU.Clear();
            StaffListD.Clear();
            // Thresholds are 20 apart and each adds one line. For y -65 with startH 95, ToTopU
            // starts at 25 and drops by 20 twice to -15.
            if (y <= -25)
            {
                StaffListU.Add("\uE016");
                ToTopU = 120 - startH;
            }
            if (y <= -45)
            {
                StaffListU.Add("\uE016");
                ToTopU -= noteH * 2;
            }
            if (y <= -65)
            {
                StaffListU.Add("\uE016");
                ToTopU -= noteH * 2;
            }

            //下加线
            if (y >= 95)
            {
                // Lower lines begin at y 95, i.e. model Y 0 or below on screen. 115 adds a second
                // line and 135 a third, each as the same glyph string.
                StaffListD.Add("\uE016");
            }
            if (y >= 115)
            {
                StaffListD.Add("\uE016");
            }
            if (y >= 135)
            {
                StaffListD.Add("\uE016");
            }
        }
    }
}
