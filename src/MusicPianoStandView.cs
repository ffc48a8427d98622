/*
 * Hosts a list of note rows in a ListBox and steers its scrolling. The dependency properties carry
 * the theme colour, the note and row lists, a selection command and a title. Scrolling by the user
 * shows ReturnButton whenever the offset is above zero. A NotePress message scrolls to the offset
 * it carries. The mouse wheel moves the offset one unit per event and writes the resulting phrase
 * number into Title. Clicking an item passes its data model to NoteSelectCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalviTra.ShapeBase;

namespace DalviTra
{
    /// <summary>
    /// MusicPianoStandView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicPianoStandView : UserControl, INotifyPropertyChanged
    {

        public static readonly DependencyProperty ThemeColorProperty =
            DependencyProperty.Register("ThemeColor", typeof(string), typeof(MusicPianoStandView),
                new PropertyMetadata("#ED7139")
            );
        public string ThemeColor
        {
            get { return (string)GetValue(ThemeColorProperty); }
            set { SetValue(ThemeColorProperty, value); }
        }

        public static readonly DependencyProperty NoteListProperty =
            DependencyProperty.Register("NoteList", typeof(ObservableCollection<MusicNoteModel>), typeof(MusicPianoStandView),
                new PropertyMetadata(new ObservableCollection<MusicNoteModel>())
            );

        public ObservableCollection<MusicNoteModel> NoteList
        {
            get { return (ObservableCollection<MusicNoteModel>)GetValue(NoteListProperty); }
            set { SetValue(NoteListProperty, value); }
        }

        public static readonly DependencyProperty RowNoteListProperty =
            DependencyProperty.Register("RowNoteList", typeof(ObservableCollection<RowMusicNoteModel>), typeof(MusicPianoStandView),
                new PropertyMetadata(new ObservableCollection<RowMusicNoteModel>())
            );

        public ObservableCollection<RowMusicNoteModel> RowNoteList
        {
            get { return (ObservableCollection<RowMusicNoteModel>)GetValue(RowNoteListProperty); }
            set { SetValue(RowNoteListProperty, value); }
        }

        /// <summary>
        /// No default is given, so it is null until set; the item click handler then does nothing.
        /// </summary>
        public static readonly DependencyProperty NoteSelectCommandProperty =
            DependencyProperty.Register("NoteSelectCommand", typeof(ICommand), typeof(MusicPianoStandView));

        public ICommand NoteSelectCommand
        {
            get { return (ICommand)GetValue(NoteSelectCommandProperty); }
            set { SetValue(NoteSelectCommandProperty, value); }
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


        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MusicPianoStandView));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Wires two scroll paths: user scrolling toggles ReturnButton, and a NotePress message
        /// scrolls the list to a given offset.
        /// </summary>
        public MusicPianoStandView()
        {
            // Each view gets its own lists; the metadata defaults would be shared by every view.
            NoteList = new ObservableCollection<MusicNoteModel>();
            RowNoteList = new ObservableCollection<RowMusicNoteModel>();
            InitializeComponent();
            // ListBox and ReturnButton exist only after InitializeComponent, so the handlers are
            // attached after it.
            ListBox.AddHandler(ScrollViewer.ScrollChangedEvent, 
                new ScrollChangedEventHandler((sender, ex) => {
                    // Marking the event handled stops it from bubbling to enclosing scroll
                    // viewers. Hidden, unlike Collapsed, keeps the button's layout space, so the
                    // list does not shift when it toggles.
                    ex.Handled = true;
                    ReturnButton.Visibility = ex.VerticalOffset > 0 ? Visibility.Visible : Visibility.Hidden;
                })
            );

            // msg.data must hold a boxed int; unboxing any other type, such as a double, throws.
            // The scroll host is read by reflection, and the as-cast with ?. skips scrolling when
            // it is not a ScrollViewer.
            MessengerHelper.Register(this, MusicKeyboardType.NotePress, new Action<MsgBase>((MsgBase msg) =>
            {
                DispatcherHelper.BeginInvoke(() =>
                {
                    (CaretHelper.GetPrivateProperty(ListBox, "ScrollHost").GetValue(ListBox) as ScrollViewer)
                    ?.ScrollToVerticalOffset((int)msg.data);
                });
            }));
        }

        private void ListBox_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the event suppresses the ListBox's own wheel scrolling, so each wheel event
            // moves the offset by exactly 1 whatever the size of Delta.
            e.Handled = true;
            ScrollViewer vScrollViewer =
                (ScrollViewer)CaretHelper.GetPrivateProperty(ListBox, "ScrollHost").GetValue(ListBox);

            if (e.Delta > 0)
            {
                vScrollViewer.ScrollToVerticalOffset(vScrollViewer.VerticalOffset - 1);
            }
            if (e.Delta < 0)
            {
                vScrollViewer.ScrollToVerticalOffset(vScrollViewer.VerticalOffset + 1);
            }
            // ScrollToVerticalOffset takes effect on the next layout pass; forcing layout here
            // makes VerticalOffset on the next line show the new position instead of the old one.
            vScrollViewer.UpdateLayout();

            // The offset is shown one-based with no decimals, e.g. offset 2 gives phrase 3.
            Title = $"第{vScrollViewer.VerticalOffset+1:F0}乐句";
        }

        private void MusicPianoStandView_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Stops mouse-move events from bubbling past this view to its ancestors.
            e.Handled = true;
        }

        private void Item_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext must be a MusicNoteModel, otherwise this cast
            // throws.
            MusicNoteModel model = (MusicNoteModel)((FrameworkElement)sender).DataContext;
            NoteSelectCommand?.Execute(model);
        }
    }
}
