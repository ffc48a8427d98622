/*
 * Shows a study note on a staff. Setting StudyNote runs ShowNote from its coercion callback.
 * ShowNote picks the low or high clef and fills Notes with one entry for a white key or two for a
 * black key. Notes, Clef and ClefMargin are plain properties that report their changes through
 * INotifyPropertyChanged for the XAML bindings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DalviTra.MusicEditor;

namespace DalviTra
{
	/// <summary>
	/// MusicNoteStudyView.xaml 的交互逻辑
	/// </summary>
	public partial class MusicNoteStudyView : UserControl, INotifyPropertyChanged
	{


		public MusicNoteStudyView()
		{
			InitializeComponent();
		}
		/// <summary>
		/// 待显示音符
		/// </summary>
		public static readonly DependencyProperty StudyNoteProperty = DependencyProperty.Register("StudyNote",
			typeof(MusicNoteModel), typeof(MusicNoteStudyView),
			new PropertyMetadata
			{
				DefaultValue = null, CoerceValueCallback = (d, baseValue) =>
				{
					// The coercion callback only rebuilds the display; the value itself is
					// returned unchanged.
					var viewer = (MusicNoteStudyView)d;
					var current = (MusicNoteModel)baseValue;
					viewer.ShowNote(current);
					return current;
				}
			});
		/// <summary>
		/// 待显示音符
	    /// </summary>
		public MusicNoteModel StudyNote
		{
			get { return (MusicNoteModel) GetValue(StudyNoteProperty); }
			set { SetValue(StudyNoteProperty, value); }
		}
		/// <summary>
		/// PropertyChanged事件
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// 引发属性改变事件
		/// </summary>
		/// <param name="propertyName"></param>
		public virtual void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		/// <summary>
		/// 设置值，并引发属性改变事件
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="field"></param>
		/// <param name="newValue"></param>
		/// <param name="propertyName"></param>
		protected void Set<T>(ref T field, T newValue, string propertyName)
		{
			// Raises PropertyChanged on every set, even when the new value equals the old one.
			field = newValue;
			RaisePropertyChanged(propertyName);
		}
		/// <summary>
		/// 需显示的音符
		/// </summary>
		private ObservableCollection<MusicNoteModel> _notes = new ObservableCollection<MusicNoteModel>();

		public ObservableCollection<MusicNoteModel> Notes
		{
			get { return _notes; }
			// Setting a new collection raises a change for Notes. ShowNote instead clears and
			// refills the existing collection, which bindings follow through its collection-change
			// events.
			set { Set(ref _notes, value, nameof(Notes)); }
		}
		/// <summary>
		/// 音符谱号
		/// </summary>
		private string _clef;

		public string Clef
		{
			get { return _clef; }
			set { Set(ref _clef, value, nameof(Clef)); }
		}
		/// <summary>
		/// 音符谱号外边距
		/// </summary>
		private Thickness _clefMargin = new Thickness(5,-30, 0, 0);

		/// <summary>
		/// The starting margin matches the high-clef margin that ShowNote sets.
		/// </summary>
		public Thickness ClefMargin
		{
			get { return _clefMargin; }
			set { Set(ref _clefMargin, value, nameof(ClefMargin)); }
		}
		/// <summary>
		/// 显示音符
		/// </summary>
		/// <param name="note"></param>
		private void ShowNote(MusicNoteModel note)
		{
			// A null note returns early, so the previous notes and clef stay on screen.
			if (note == null)
			{
				return;
			}
			var midiNote = note.MidiNote;
			Notes.Clear();
			//小于60，低音谱号，其余为高音谱号
			var isLowClef = note.MidiNote.Id < 60;
			// For example, MIDI 59 gives the low clef glyph with top margin -60, while MIDI 60,
			// middle C, gives the high clef glyph with top margin -30.
			if (isLowClef)
			{
				Clef = "\ue062";
				ClefMargin = new Thickness(5,-60, 0, 0);
			}
			else
			{
				Clef = "\ue050";
				ClefMargin = new Thickness(5, -30, 0, 0);
			}

			// A black key gets two entries built from the same MIDI note. They differ only in the
			// second constructor argument: false for the sharp spelling and true for the flat one.
			// Both carry the clef choice through IsLowClef.
			if (note.IsBlackKey)
			{
				//目标升号音符
				var sharp = new MusicNoteModel(midiNote, false)
				{
					IsLowClef = isLowClef,
				};
				//目标降号音符
				var flat = new MusicNoteModel(midiNote, true)
				{
					IsLowClef = isLowClef
				};
				Notes.Add(sharp);
				Notes.Add(flat);
			}
			else
			{
				//目标白音符
				var white = new MusicNoteModel(midiNote,false)
				{
					IsLowClef = isLowClef,
				}; 
				// A white key gives a single entry, so after a non-null note Notes holds one or
				// two items.
				Notes.Add(white);
			}
		}
	}
}
