/*
 * Sizes the dot rows above and below a numbered note from the model. When Note is set to a
 * non-null model, the coercion callback gives the dotU and dotD elements negative margins sized by
 * dot count times DotSize. It also derives DotMargin from DotSize and raises a property change for
 * it. DotSize defaults to 5 here.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DalviTra.ShapeBase;

namespace DalviTra
{
    /// <summary>
    /// FreeMusicSimpleNote.xaml 的交互逻辑
    /// </summary>
    public partial class FreeMusicSimpleNote : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(MusicNoteModel), typeof(FreeMusicSimpleNote),
                new PropertyMetadata
                {
                    CoerceValueCallback = (d, baseValue) =>
                    {
                        FreeMusicSimpleNote item = (FreeMusicSimpleNote)d;
                        MusicNoteModel value = (MusicNoteModel)baseValue;
                        if (value!=null)
                        {
                            int upCount = value.DotU.Count;
                            int downCount = value.DotD.Count;
                            double size = item.DotSize;
                            // A negative top margin shifts the upper dots up by one DotSize per
                            // entry, e.g. 2 upper dots at size 5 give a top margin of -10.
                            item.dotU.Margin = new Thickness(0, -size * upCount , 0, 0);
                            item.dotD.Margin = new Thickness(0, 0,0, -size * downCount );

                            // With the default size 5 this rounds to 1, so DotMargin becomes
                            // (0,1,0,1) and replaces the initial (0,2,0,2).
                            double marginSize = Math.Round(size/5);
                            item.DotMargin = new Thickness(0, marginSize, 0, marginSize);
                        }
                        // The value is returned unchanged, so the callback only serves for its
                        // layout side effects.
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
        /// Raises PropertyChanged on every assignment, even when the new value equals the old one.
        /// </summary>
        protected void Set<T>(ref T field, T newValue, string propertyName)
        {
            field = newValue;
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// DotSize is read only when Note is coerced, so changing it later does not resize the
        /// margins until Note is set again.
        /// </summary>
        private double _dotSize = 5;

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
        public FreeMusicSimpleNote()
        {
            InitializeComponent();
        }
    }
}
