/*
 * Lays out the dots above and below a numbered note, at twice the default dot size of the free
 * variant. When Note is set to a non-null model, the coercion callback offsets dotU and dotD by
 * dot count times DotSize. It then sets DotMargin to a fifth of DotSize, raising PropertyChanged
 * for it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DalviTra.ShapeBase;

namespace DalviTra
{
    /// <summary>
    /// MusicSimpleNote.xaml 的交互逻辑
    /// </summary>
    public partial class MusicSimpleNote : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(MusicNoteModel), typeof(MusicSimpleNote),
                new PropertyMetadata
                {
                    CoerceValueCallback = (d, baseValue) =>
                    {
                        MusicSimpleNote item = (MusicSimpleNote)d;
                        MusicNoteModel value = (MusicNoteModel)baseValue;
                        if (value!=null)
                        {
                            int upCount = value.DotU.Count;
                            int downCount = value.DotD.Count;
                            double size = item.DotSize;
                            // Each upper dot lifts the element by one DotSize, so 3 upper dots at
                            // size 10 give a top margin of -30.
                            item.dotU.Margin = new Thickness(0, -size * upCount , 0, 0);
                            // The bottom margin grows the same way, e.g. 1 lower dot gives -10.
                            item.dotD.Margin = new Thickness(0, 0,0, -size * downCount );

                            // At the default size 10 this is 2, so DotMargin stays (0,2,0,2).
                            // Math.Round rounds halves to even, so size 12.5 gives 2, not 3.
                            double marginSize = Math.Round(size/5);
                            item.DotMargin = new Thickness(0, marginSize, 0, marginSize);
                        }
                        // Returned as is; a null model skips the margin updates and keeps the
                        // previous layout.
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

        /// <summary>
        /// Always raises the event, even when the value has not changed.
        /// </summary>
        protected void Set<T>(ref T field, T newValue, string propertyName)
        {
            field = newValue;
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Read only during Note coercion; changing it afterwards leaves the margins as they were.
        /// </summary>
        private double _dotSize = 10;

        public double DotSize
        {
            get { return _dotSize; }
            set { Set(ref _dotSize, value, nameof(DotSize)); }
        }

        private Thickness _dotMargin = new Thickness(0, 2, 0, 2);
        public Thickness DotMargin
        {
            get { return _dotMargin; }
            set { Set(ref _dotMargin, value, nameof(DotMargin)); }
        }
        public MusicSimpleNote()
        {
            InitializeComponent();
        }
    }
}
