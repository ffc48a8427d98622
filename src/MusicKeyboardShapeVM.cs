/*
 * View model for an on-screen music keyboard shape. It maps computer keys to note names, records
 * the played notes into rows of at most 15, and plays them back through a MidiPlayer that all
 * keyboards share. Every instance gets every KeyDown message, and only the instance that
 * SelectShape/UnSelectShape messages have marked as focused reacts to note keys. OnDataLoaded
 * rebuilds the rows from the note ids stored in the shape's extension style, and OnUnUsed and each
 * edit write them back. CurrentNote acts as the cursor: its setter updates the row title, HasNote
 * and a NotePress message, and key presses overwrite, append or (in study mode) only play at that
 * cursor.
 */
using GalaSoft.MvvmLight.Command;
using DalviTra.MusicEditor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace DalviTra
{
    public class MusicKeyboardShapeVM : ShapeBaseVM
    {
        /// <summary>
        /// Static, so every keyboard instance plays and stops through the same player, and the
        /// instrument is set again from config before each play.
        /// </summary>
        static readonly MidiPlayer midiPlayer = new MidiPlayer();
        /// <summary>
        /// The first group maps two letter rows to the natural note names F3 through E6 in order.
        /// The second group maps the keys above them to the names with the "d" infix, in the same
        /// order.
        /// </summary>
        static readonly Dictionary<Key, string> KeyDict = new Dictionary<Key, string>()
        {
            {Key.A,"F3" },
            {Key.S,"G3" },
            {Key.D,"A3" },
            {Key.F,"B3" },
            {Key.G,"C4" },
            {Key.H,"D4" },
            {Key.J,"E4" },
            {Key.K,"F4" },
            {Key.L,"G4" },
            {Key.Oem1,"A4" },
            {Key.Oem7,"B4" },
            {Key.Z,"C5" },
            {Key.X,"D5" },
            {Key.C,"E5" },
            {Key.V,"F5" },
            {Key.B,"G5" },
            {Key.N,"A5" },
            {Key.M,"B5" },
            {Key.OemComma,"C6" },
            {Key.OemPeriod,"D6" },
            {Key.Oem2,"E6" },

            {Key.Q,"Fd3" },
            {Key.W,"Gd3" },
            {Key.E,"Ad3" },
            {Key.R,"Cd4" },
            {Key.T,"Dd4" },
            {Key.Y,"Fd4" },
            {Key.U,"Gd4" },
            {Key.I,"Ad4" },
            {Key.O,"Cd5" },
            {Key.P,"Dd5" },
            {Key.OemOpenBrackets,"Fd5" },
            {Key.Oem6,"Gd5" },
            {Key.Oem5,"Ad5" },
            {Key.OemMinus,"Cd6" },
            {Key.OemPlus,"Dd6" },
        };

        /// <summary>
        /// Changed only by the select/unselect message handlers, and it gates the note keys and
        /// Back/Delete for this instance.
        /// </summary>
        public bool IsOnFocus;

        public MusicKeyboardShapeVM()
        {
            MessengerHelper.Register(this, CommonEvents.KeyDown, new Action<MsgBase>(msg =>
            {
                // All keyboard input is ignored while the solution view is open.
                if (PrepareGlobalParams.IsOpenSolutionView)
                {
                    return;
                }
                KeyEventArgs k = (KeyEventArgs)msg.data;
                var modifier = k.KeyboardDevice.Modifiers;
                Key keyDown = k.Key;
                // Only presses without modifiers are handled, so shortcuts such as Ctrl+S never
                // play a note.
                if (modifier == ModifierKeys.None)
                {
                    switch (keyDown)
                    {
                        // Back and Delete remove the last note, like the note keys only with focus.
                        case Key.Back:
                        case Key.Delete:
                            if (IsOnFocus)
                            {
                                DeleteNote();
                            }
                            break;
                        default:
                            KeyPress(keyDown);
                            break;
                    }
                }
            }));
            MessengerHelper.Register(this, CommonEvents.SelectShape, new Action<MsgBase>(msg =>
            {
                // The message data is cast to int and compared with this shape's id, so selecting
                // another shape does not clear focus here.
                if ((int)msg.data == Shape.id)
                {
                    IsOnFocus = true;
                }
            }));
            MessengerHelper.Register(this, CommonEvents.UnSelectShape, new Action<MsgBase>(msg =>
            {
                // An id of -1 takes focus away from every keyboard at once.
                if ((int)msg.data == Shape.id||(int)msg.data == -1)
                {
                    IsOnFocus = false;
                }
            }));
        }

        private void KeyPress(Key keyDown)
        {
            // Unmapped keys and presses on an unfocused keyboard are ignored, and the note name is
            // passed to the same command the on-screen keys use.
            if (KeyDict.ContainsKey(keyDown) && IsOnFocus)
            {
                var key = KeyDict[keyDown];
                KeyDownCommand?.Execute(key);
            }
        }

        public MusicKeyboardShapeExtStyle ExtStyle
        {
            get
            {
                return (MusicKeyboardShapeExtStyle)Shape?.extensionStyle;
            }
        }


        #region 属性
        private string _title = "第1乐句";
        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        private bool _isPlay = false;
        public bool IsPlay
        {
            get { return _isPlay; }
            set
            {
                Set(ref _isPlay, value);
            }
        }
        private bool _isStudyMode = false;
        public bool IsStudyMode
        {
            get { return _isStudyMode; }
            set
            {
                Set(ref _isStudyMode, value);
                IsStudyModeChange(value);
            }
        }

        /// <summary>
        /// Leaving study mode puts the cursor back on the last recorded note, because study mode
        /// leaves CurrentNote on an unrecorded note. Entering study mode stops any playback.
        /// </summary>
        private void IsStudyModeChange(bool value)
        {
            if (value == false)
            {
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = false;
                }
                var row = RowNoteList.LastOrDefault();
                CurrentNote = row?.MusicNote.LastOrDefault();
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = true;
                }
            }
            else
            {
                IsPlay = false;
                // Thread.Abort ends playback mid-sleep, so the tone already playing is stopped here.
                _playThread?.Abort();
                midiPlayer.StopTone();
            }
        }

        /// <summary>
        /// Milliseconds that playback sleeps after starting each note.
        /// </summary>
        private int _interval = 500;
        public int Interval
        {
            get { return _interval; }
            set { Set(ref _interval, value); }
        }

        private bool _hasNote;
        public bool HasNote
        {
            get { return _hasNote; }
            set { Set(ref _hasNote, value); }
        }

        private MusicNoteModel _currentNote;
        public MusicNoteModel CurrentNote
        {
            get { return _currentNote; }
            set
            {
                Set(ref _currentNote, value);
                // Called on every assignment, even of the same object, which KeyDown relies on to
                // refresh the title after a note's Row is set.
                CurrentNoteChange(value);
            }
        }
        private void CurrentNoteChange(MusicNoteModel value)
        {
            if (value == null)
            {
                Title = "第1乐句";
                return;
            }
            // Row is zero-based, so a note in Row 2 gives the title "第3乐句", and the row number is
            // also broadcast as NotePress.
            Title = $"第{value.Row + 1}乐句";
            MessengerHelper.Send(MusicKeyboardType.NotePress, value.Row);
            // True when the first row holds at least one note.
            HasNote = RowNoteList?.FirstOrDefault()?.MusicNote?.Count > 0;
        }
        private ObservableCollection<RowMusicNoteModel> _rowNoteList = new ObservableCollection<RowMusicNoteModel>();
        public ObservableCollection<RowMusicNoteModel> RowNoteList
        {
            get { return _rowNoteList; }
            set { Set(ref _rowNoteList, value); }
        }
        #endregion

        #region 命令

        private RelayCommand clearCommand;
        /// <summary>
        /// 获取清空所有音符命令。
        /// </summary>
        public RelayCommand ClearCommand
        {
            get
            {
                // Created on first access and reused afterwards. Like the other commands here, it
                // has no can-execute condition.
                return clearCommand
                    ?? (clearCommand = new RelayCommand(
                        () =>
                        {
                            Clear();
                            // The emptied list is written back, so the stored note ids become
                            // empty as well.
                            ExtStyle.MusicNoteIds = MusicKeyboardHelper.GetMusicNoteIds(RowNoteList);
                        }));
            }
        }

        private RelayCommand playCommand;
        /// <summary>
        /// 获取播放命令。
        /// </summary>
        public RelayCommand PlayCommand
        {
            get
            {
                return playCommand
                    ?? (playCommand = new RelayCommand(PlayKeyDown));
            }
        }

        private RelayCommand<string> keyDownCommand;
        /// <summary>
        /// 获取播放该按键的命令。
        /// </summary>
        public RelayCommand<string> KeyDownCommand
        {
            get
            {
                return keyDownCommand
                    ?? (keyDownCommand = new RelayCommand<string>(KeyDown));
            }
        }

        private RelayCommand<MusicNoteModel> noteSelectCommand;
        /// <summary>
        /// 选中音符命令。
        /// </summary>
        public RelayCommand<MusicNoteModel> NoteSelectCommand
        {
            get
            {
                return noteSelectCommand
                    ?? (noteSelectCommand = new RelayCommand<MusicNoteModel>(
                        (note) =>
                        {
                            // The previous cursor note is unhighlighted before the move, and
                            // assigning CurrentNote updates the title to the clicked note's row.
                            CurrentNote.IsSelected = false;
                            note.IsSelected = true;
                            CurrentNote = note;
                        }));
            }
        }

        private RelayCommand returnFirstCommand;
        /// <summary>
        /// 返回到开头命令。
        /// </summary>
        public RelayCommand ReturnFirstCommand
        {
            get
            {
                return returnFirstCommand
                    ?? (returnFirstCommand = new RelayCommand(ReturnFirst));
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// The background playback thread. Clear, entering study mode and each play request abort
        /// it before anything else runs.
        /// </summary>
        Thread _playThread;
        private void Clear()
        {
            // Playback is stopped before the rows are emptied so that the thread cannot keep
            // moving the cursor onto removed notes. Resetting CurrentNote then resets the title.
            IsPlay = false;
            _playThread?.Abort();
            midiPlayer.Clear();
            RowNoteList.Clear();
            CurrentNote = null;
            HasNote = false;
        }
        /// <summary>
        /// 获取包括当前音符（如果为空则获取全部）的之后的所有音符
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MusicNoteModel> GetCurrentAndAfterNotes()
        {
            // Example: with rows [A,B,C] and [D,E] and the cursor on B, the result is B,C,D,E.
            // With no cursor it is A through E. The lookup treats CurrentNote.Row as the row's
            // position in RowNoteList.
            List<MusicNoteModel> list = new List<MusicNoteModel>();
            if (RowNoteList.Any())
            {
                if (CurrentNote == null)
                {
                    foreach (var row in RowNoteList)
                    {
                        list.AddRange(row.MusicNote);
                    }
                    return list;
                }
                // Skip(index) keeps the cursor note itself, so playback starts on it.
                var index = RowNoteList[CurrentNote.Row].MusicNote.IndexOf(CurrentNote);
                for (int i = CurrentNote.Row; i < RowNoteList.Count; i++)
                {
                    if (i == CurrentNote.Row)
                    {
                        list.AddRange(RowNoteList[i].MusicNote.Skip(index));
                    }
                    else
                    {
                        list.AddRange(RowNoteList[i].MusicNote);
                    }
                }
                return list;
            }
            return list;
        }
        /// <summary>
        /// Removes the last recorded note whatever the cursor is on, and drops the last row once it
        /// is empty. The cursor then moves to the new last note, or to null with HasNote cleared
        /// when nothing is left.
        /// </summary>
        private void DeleteNote()
        {
            // Study mode records nothing, so there is nothing to delete.
            if (IsStudyMode == true)
            {
                return;
            }
            var row = RowNoteList.LastOrDefault();
            if (row != null && row.MusicNote.Count > 0)
            {
                row.MusicNote.RemoveAt(row.MusicNote.Count - 1);
                if (row.MusicNote.Count == 0)
                {
                    RowNoteList.Remove(row);
                }
            }
            row = RowNoteList.LastOrDefault();
            if (row != null)
            {
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = false;
                }
                CurrentNote = row.MusicNote.LastOrDefault();
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = true;
                }
            }
            else
            {
                CurrentNote = null;
                HasNote = false;
            }
        }
        /// <summary>
        /// Rebuilds the rows from the stored ids, with the 15-per-row split matching the limit
        /// KeyDown uses when it appends, and then puts the cursor on the first note.
        /// </summary>
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            midiPlayer.SetInstrument(KeyboardThemeConfig.Instrument);
            Clear();
            CurrentNote = null;
            if (ExtStyle != null)
            {
                // Taking study mode from the stored style also runs its change handler, which
                // aborts playback or moves the cursor.
                IsStudyMode = ExtStyle.IsStudyMode;
                // For example, 32 stored ids give rows of 15, 15 and 2 notes, numbered Row 0, 1
                // and 2.
                var groups = ExtStyle.MusicNoteIds.GroupList(15);
                int Row = 0;
                foreach (var group in groups)
                {
                    ObservableCollection<MusicNoteModel> notes = new ObservableCollection<MusicNoteModel>();
                    foreach (var noteId in group)
                    {
                        var midiNote = new MidiNote(noteId);
                        notes.Add(new MusicNoteModel(midiNote, false) { Row = Row });
                    }
                    RowNoteList.Add(new RowMusicNoteModel() { MusicNote = notes, Row = Row });
                    Row++;
                }
                // The cursor starts on the first note so that play and overwrite begin at the
                // start. It stays null when nothing was stored.
                CurrentNote = RowNoteList.FirstOrDefault()?.MusicNote.FirstOrDefault();
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = true;
                }
            }
        }
        /// <summary>
        /// The rows and study mode are written into the style before Clear, because Clear empties
        /// RowNoteList and the wrong order would store an empty list.
        /// </summary>
        public override void OnUnUsed()
        {
            base.OnUnUsed();
            ExtStyle.IsStudyMode = IsStudyMode;
            ExtStyle.MusicNoteIds = MusicKeyboardHelper.GetMusicNoteIds(RowNoteList);
            Clear();
            CurrentNote = null;
            midiPlayer.StopTone();
        }
        #region 绑定方法

        /// <summary>
        /// With no cursor, playback starts at the first note, and it returns at once when nothing
        /// is recorded.
        /// </summary>
        private void PlayKeyDown()
        {
            midiPlayer.SetInstrument(KeyboardThemeConfig.Instrument);
            if (CurrentNote == null)
            {
                if (!RowNoteList.Any())
                {
                    return;
                }
                CurrentNote = RowNoteList.FirstOrDefault()?.MusicNote.FirstOrDefault();
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = true;
                }
            }
            if (IsPlay == true)
            {
                // When the cursor is on the last note, playback restarts from the first note. This
                // happens only when the first row has more than one note, so a single-note
                // keyboard replays that note.
                if (CurrentNote == RowNoteList.LastOrDefault()?.MusicNote.LastOrDefault())
                {
                    if (RowNoteList.FirstOrDefault()?.MusicNote.Count > 1)
                    {
                        if (CurrentNote != null)
                        {
                            CurrentNote.IsSelected = false;
                        }
                        CurrentNote = RowNoteList.FirstOrDefault()?.MusicNote.FirstOrDefault();
                        if (CurrentNote != null)
                        {
                            CurrentNote.IsSelected = true;
                        }
                    }
                }

                // Any running playback is aborted first, so two threads never play at once.
                _playThread?.Abort();
                _playThread = null;
                // The notes are copied into a new list before the thread starts, so edits made
                // during playback do not change what is played.
                var list = GetCurrentAndAfterNotes();
                _playThread = DispatcherHelper.ThreadStart(() =>
                {
                    MidiNote preMidiNote = null;
                    foreach (var note in list)
                    {
                        var midiNote = note.MidiNote;
                        if (preMidiNote != null)
                        {
                            // The previous tone is stopped before the next one starts, so only one
                            // recorded note sounds at a time.
                            midiPlayer.StopTone(preMidiNote);
                        }
                        midiPlayer.PlayTone(midiNote);

                        // CurrentNote is set on the UI thread, where the user's edits also change it.
                        DispatcherHelper.BeginInvoke(() =>
                        {
                            if (CurrentNote != null)
                            {
                                CurrentNote.IsSelected = false;
                            }
                            CurrentNote = note;
                            CurrentNote.IsSelected = true;
                        });

                        preMidiNote = midiNote;
                        // Interval is read at every step, so changing it takes effect during
                        // playback.
                        Thread.Sleep(Interval);
                    }
                    if (preMidiNote != null)
                    {
                        midiPlayer.StopTone(preMidiNote);
                    }
                    // Resets IsPlay on the UI thread after the last note ends normally. An aborted
                    // thread never gets here.
                    DispatcherHelper.BeginInvoke(() =>
                    {
                        IsPlay = false;
                    });
                });
                return;
            }
            // Reached when IsPlay is false, so pressing play in that state only stops playback and
            // silences the note that was sounding.
            _playThread?.Abort();
            midiPlayer.StopTone();
        }

        private void Stop()
        {
            IsPlay = false;
        }

        /// <summary>
        /// Handles a note name from a key or an on-screen button. During playback it only sounds
        /// the note. In study mode it sounds it and moves the cursor to a new unrecorded note.
        /// Otherwise it overwrites the cursor note, or appends when the cursor is on the last note
        /// or there is none.
        /// </summary>
        private void KeyDown(string name)
        {
            midiPlayer.SetInstrument(KeyboardThemeConfig.Instrument);
            if (IsPlay == true)
            {
                MidiNote midiNote = new MidiNote(name);
                midiPlayer.Stop();
                midiPlayer.PlayTone(midiNote);
                return;
            }
            else if (IsStudyMode == true)
            {
                if (CurrentNote != null)
                {
                    CurrentNote.IsSelected = false;
                }
                MidiNote midiNote = new MidiNote(name);
                CurrentNote = new MusicNoteModel(midiNote, false);
                midiPlayer.Stop();
                midiPlayer.PlayTone(midiNote);
                return;
            }
            else if (RowNoteList.Any())
            {
                // Overwrite example: in row [A,B,C] with the cursor on B, pressing E puts E at
                // index 1 and leaves the cursor on the new E.
                if (RowNoteList.LastOrDefault()?.MusicNote.LastOrDefault() != CurrentNote && CurrentNote != null)
                {
                    MidiNote midiNote = new MidiNote(name);
                    var row = CurrentNote.Row;
                    var index = RowNoteList[row].MusicNote.IndexOf(CurrentNote);
                    CurrentNote = new MusicNoteModel(midiNote, false) { IsSelected=true, Row = row };
                    RowNoteList[CurrentNote.Row].MusicNote[index] = CurrentNote;
                    midiPlayer.Stop();
                    midiPlayer.PlayTone(midiNote);
                    RaisePropertyChanged("RowNoteList");
                    ExtStyle.MusicNoteIds = MusicKeyboardHelper.GetMusicNoteIds(RowNoteList);
                    return;
                }
            }
            if (CurrentNote != null)
            {
                CurrentNote.IsSelected = false;
            }
            MidiNote midiNote1 = new MidiNote(name);
            // Row stays at its default until the append below sets it, which is why CurrentNote is
            // assigned again afterwards.
            CurrentNote = new MusicNoteModel(midiNote1, false) { IsSelected = true };
            midiPlayer.Stop();
            midiPlayer.PlayTone(midiNote1);
            //插入
            if (!IsStudyMode)
            {
                // A full last row starts a new one. For example, with 15 notes in Row 0 the 16th
                // note goes into a new Row 1.
                var row = RowNoteList.LastOrDefault();
                if (row != null)
                {
                    if (row.MusicNote.Count < 15)
                    {

                        row.MusicNote.Add(CurrentNote);
                        CurrentNote.Row = row.Row;
                    }
                    else
                    {
                        RowMusicNoteModel row1 = new RowMusicNoteModel() { Row = row.Row + 1 };
                        row1.MusicNote.Add(CurrentNote);
                        CurrentNote.Row = row1.Row;
                        RowNoteList.Add(row1);
                    }
                }
                else
                {
                    // With no rows yet, the first note opens Row 0.
                    RowMusicNoteModel row1 = new RowMusicNoteModel() { Row = 0 };
                    row1.MusicNote.Add(CurrentNote);
                    CurrentNote.Row = row1.Row;
                    RowNoteList.Add(row1);
                }
            }

            // Assigning the same object runs CurrentNoteChange again, so the title and NotePress
            // use the Row set just above.
            CurrentNote = CurrentNote;
            // The note ids are written back after every press that reaches here, including
            // study-mode presses, which leave the rows unchanged.
            ExtStyle.MusicNoteIds = MusicKeyboardHelper.GetMusicNoteIds(RowNoteList);

        }

        /// <summary>
        /// Moves the cursor to the first recorded note, or to null with the title reset when
        /// nothing is recorded.
        /// </summary>
        private void ReturnFirst()
        {
            if (CurrentNote != null)
            {
                CurrentNote.IsSelected = false;
            }
            CurrentNote = RowNoteList.FirstOrDefault()?.MusicNote.FirstOrDefault();
            if (CurrentNote != null)
            {
                CurrentNote.IsSelected = true;
            }
        }

        #endregion
        #endregion
    }
}
