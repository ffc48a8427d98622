/*
 * Drives the keyboard view model through its commands and properties, as the host and its view do,
 * and checks rows, saved ids, selection, playback, study mode and theme fetching. xUnit builds a
 * new instance per test, so each test gets a fresh presentation. The messenger, the theme config,
 * the panel singleton, the selection list and the UI dispatcher thread are static, though, and
 * shared by every test. Playback runs on a dispatcher thread, and the tests poll or wait on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using DalviTra;
using DalviTra.MusicEditor;
using Xunit;

namespace Tests
{
    /// <summary>Each job through the keyboard's view model, joined as the editor joins it.</summary>
    public class KeyboardJobsTests
    {
        /// <summary>
        /// Fetched theme images land here; the theme test checks their directory against it.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "MusicKeyboardTests");

        /// <summary>
        /// Null until a NotePress message arrives, so a missing message fails the assert.
        /// </summary>
        int? pressedRow;

        public KeyboardJobsTests()
        {
            // The view model and the download helper read this presentation; the folder is where
            // fetched files go.
            PrepareGlobalParams.CurrentPresentation = new Presentation { width = 1600, height = 1000, folder = Folder };
        }

        /// <summary>A keyboard as the editor loads it: a blank shape holding a copy of the default theme.</summary>
        static MusicKeyboardShapeVM NewKeyboard(params int[] ids)
        {
            // Only Id, Name and ThemeColor are copied, so the keyboard's theme starts with no
            // image addresses and the config's theme is never the keyboard's object.
            var theme = KeyboardThemeConfig.Themes[0];
            var shape = Shape.BlankShape(ShapeType.MusicKeyboard);
            shape.extensionStyle = new MusicKeyboardShapeExtStyle
            {
                Theme = new MusicKeyboardTheme { Id = theme.Id, Name = theme.Name, ThemeColor = theme.ThemeColor },
                MusicNoteIds = ids.ToList(),
            };
            var keyboard = new MusicKeyboardShapeVM();
            keyboard.Shape = shape;
            // Must come after Shape is set, since loading reads the ids from its extension style.
            keyboard.OnDataLoaded();
            return keyboard;
        }

        static void Press(MusicKeyboardShapeVM keyboard, IEnumerable<string> keys)
        {
            foreach (var key in keys)
            {
                // Each key name is parsed as a MidiNote name, such as "Fd3" for 54.
                keyboard.KeyDownCommand.Execute(key);
            }
        }

        /// <summary>The UI thread: a dispatcher that runs until the tests end.</summary>
        static readonly Lazy<Dispatcher> Ui = new Lazy<Dispatcher>(() =>
        {
            Dispatcher dispatcher = null;
            var ready = new ManualResetEventSlim();
            // A background thread owns the dispatcher and runs its loop, so it never keeps the
            // test process alive. The ready event holds the caller until the dispatcher is
            // captured. Lazy's default mode builds this thread once, even when tests race.
            new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            ready.Wait();
            return dispatcher;
        });

        /// <summary>Runs the action on the UI thread, as the view runs the keyboard's commands, and waits for it.</summary>
        static void OnUi(Action action)
        {
            var done = new ManualResetEventSlim();
            Ui.Value.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                action();
                done.Set();
            }));
            // Fails if the action has not finished within ten seconds.
            Assert.True(done.Wait(10000));
        }

        /// <summary>Asks the winmm stand-in how many notes still sound.</summary>
        [DllImport("winmm.dll")]
        static extern int midiOutSoundingNotes();

        /// <summary>
        /// Polls every 10 ms for at most ten seconds and returns on timeout without failing;
        /// callers assert afterwards.
        /// </summary>
        static void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Sixteen keys, one more than a row holds. Fd3 and Cd4 are black keys.
        /// </summary>
        static readonly string[] SixteenKeys =
            { "F3", "Fd3", "G3", "A3", "B3", "C4", "Cd4", "D4", "E4", "F4", "G4", "A4", "B4", "C5", "D5", "E5" };

        [Fact]
        public void Recording_FillsRowsOfFifteenAndSavesTheIds()
        {
            // Registered before pressing, so the last message seen names the row of the sixteenth
            // note.
            MessengerHelper.Register(this, MusicKeyboardType.NotePress, msg => pressedRow = (int)msg.data);
            var keyboard = NewKeyboard();

            Press(keyboard, SixteenKeys);

            Assert.Equal(new[] { 15, 1 }, keyboard.RowNoteList.Select(row => row.MusicNote.Count));
            Assert.Equal(new[] { 0, 1 }, keyboard.RowNoteList.Select(row => row.Row));
            // Ids stay in press order across the row break.
            Assert.Equal(SixteenKeys.Select(key => new MidiNote(key).Id), keyboard.ExtStyle.MusicNoteIds);
            // Row index 1 shows as the digit 2 in the title.
            Assert.Equal("第2乐句", keyboard.Title);
            Assert.Equal(1, pressedRow);
            Assert.True(keyboard.HasNote);
        }

        [Fact]
        public void Editing_ReplacesTheSelectedNoteReturnsAndClears()
        {
            var keyboard = NewKeyboard();
            Press(keyboard, new[] { "C4", "D4", "E4" });

            keyboard.NoteSelectCommand.Execute(keyboard.RowNoteList[0].MusicNote[1]);
            // With a note selected, a key replaces it instead of appending: G4 is 67, so 62
            // becomes 67.
            keyboard.KeyDownCommand.Execute("G4");

            Assert.Equal(new[] { 60, 67, 64 }, keyboard.ExtStyle.MusicNoteIds);
            Assert.Equal(new[] { "C4", "G4", "E4" }, keyboard.RowNoteList[0].MusicNote.Select(note => note.KeyName));
            // The current note stays on the replaced position rather than moving on.
            Assert.Same(keyboard.RowNoteList[0].MusicNote[1], keyboard.CurrentNote);

            // Returning selects the first note and clears the old selection.
            keyboard.ReturnFirstCommand.Execute(null);
            Assert.Same(keyboard.RowNoteList[0].MusicNote[0], keyboard.CurrentNote);
            Assert.True(keyboard.CurrentNote.IsSelected);
            Assert.False(keyboard.RowNoteList[0].MusicNote[1].IsSelected);

            keyboard.ClearCommand.Execute(null);
            Assert.Empty(keyboard.RowNoteList);
            Assert.Empty(keyboard.ExtStyle.MusicNoteIds);
            Assert.False(keyboard.HasNote);
        }

        [Fact]
        public void Playback_WalksFromTheCurrentNoteToTheLast()
        {
            // Interval is the time per note in milliseconds; 10 keeps the walk short.
            var keyboard = NewKeyboard(60, 62, 64, 65);
            keyboard.Interval = 10;
            keyboard.NoteSelectCommand.Execute(keyboard.RowNoteList[0].MusicNote[1]);
            var played = new List<int>();
            var threads = new List<Thread>();
            // Played ids and threads are recorded under a lock because the handler runs on the UI
            // thread while the test thread reads them.
            keyboard.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentNote")
                {
                    lock (played)
                    {
                        played.Add(keyboard.CurrentNote.MidiNote.Id);
                        threads.Add(Thread.CurrentThread);
                    }
                }
            };

            OnUi(() =>
            {
                // IsPlay is set before the command, as a toggle would set it, and the command acts
                // on that value.
                keyboard.IsPlay = true;
                keyboard.PlayCommand.Execute(null);
            });
            // Playback clears IsPlay itself once the last note has played.
            WaitUntil(() => !keyboard.IsPlay);

            Assert.False(keyboard.IsPlay);
            lock (played)
            {
                // 62 is already current when play starts, so only the moves to 64 and 65 raise
                // CurrentNote.
                Assert.Equal(new[] { 64, 65 }, played);
                Assert.All(threads, thread => Assert.Same(Ui.Value.Thread, thread));
            }
            // When playback ends, only the last note is left selected.
            Assert.Equal(new[] { false, false, false, true }, keyboard.RowNoteList[0].MusicNote.Select(note => note.IsSelected));

            // Stopping playback, or entering study mode, mid-note silences that note.
            keyboard.Interval = 60000;
            var stops = new Action[]
            {
                () =>
                {
                    keyboard.IsPlay = false;
                    keyboard.PlayCommand.Execute(null);
                },
                () => keyboard.IsStudyMode = true,
            };
            foreach (var stop in stops)
            {
                OnUi(() =>
                {
                    keyboard.IsPlay = true;
                    keyboard.PlayCommand.Execute(null);
                });
                WaitUntil(() => midiOutSoundingNotes() > 0);
                // Exactly one note sounds at a time during playback.
                Assert.Equal(1, midiOutSoundingNotes());

                OnUi(stop);
                // OnUi has waited for the stop to run, so the note-off has already been sent with
                // no polling.
                Assert.Equal(0, midiOutSoundingNotes());
            }
        }

        [Fact]
        public void StudyMode_ShowsTheKeyAndRecordsNothing()
        {
            var keyboard = NewKeyboard(60, 62);

            keyboard.IsStudyMode = true;
            // In study mode a key only becomes the current note; it is not placed in any row.
            keyboard.KeyDownCommand.Execute("Fd4");

            Assert.Equal("Fd4", keyboard.CurrentNote.KeyName);
            Assert.Equal(new[] { 60, 62 }, keyboard.ExtStyle.MusicNoteIds);
            Assert.Equal(2, keyboard.RowNoteList.Single().MusicNote.Count);

            keyboard.IsStudyMode = false;
            // Leaving study mode selects the note at index 1, the last of the two, as current.
            Assert.Same(keyboard.RowNoteList[0].MusicNote[1], keyboard.CurrentNote);
            Assert.True(keyboard.CurrentNote.IsSelected);
        }

        [Fact]
        public void SavingAndLoading_KeepsTheNotesAndStudyMode()
        {
            var keyboard = NewKeyboard();
            var keys = SixteenKeys.Concat(new[] { "E6" }).ToList();
            Press(keyboard, keys);
            keyboard.IsStudyMode = true;

            // OnUnUsed writes the ids and the study mode back to the extension style.
            keyboard.OnUnUsed();

            var ids = keys.Select(key => new MidiNote(key).Id).ToList();
            Assert.Equal(ids, keyboard.ExtStyle.MusicNoteIds);
            Assert.True(keyboard.ExtStyle.IsStudyMode);

            var reopened = new MusicKeyboardShapeVM { Shape = keyboard.Shape };
            reopened.OnDataLoaded();

            // Seventeen ids reload as rows of 15 and 2, and each note in the second row carries
            // Row 1.
            Assert.Equal(new[] { 15, 2 }, reopened.RowNoteList.Select(row => row.MusicNote.Count));
            Assert.Equal(new[] { 1, 1 }, reopened.RowNoteList[1].MusicNote.Select(note => note.Row));
            Assert.Equal(ids, MusicKeyboardHelper.GetMusicNoteIds(reopened.RowNoteList));
            // On load the first note is current and selected.
            Assert.Same(reopened.RowNoteList[0].MusicNote[0], reopened.CurrentNote);
            Assert.True(reopened.CurrentNote.IsSelected);
            Assert.True(reopened.IsStudyMode);
        }

        [Fact]
        public void Themes_ListsSelectsAndFetchesThePickedTheme()
        {
            var keyboard = NewKeyboard();
            // The selection list is static, so it is cleared before this keyboard becomes the only
            // selected shape.
            SelectShapeVMManager.CurrentSelectShapeVMs.Clear();
            SelectShapeVMManager.CurrentSelectShapeVMs.Add(keyboard);
            var panel = EditorInstance<MusicKeyboardEditorVM>.Instance;

            panel.Show();
            Assert.Equal(KeyboardThemeConfig.Themes, panel.Themes);
            // The keyboard holds a copy, yet the panel shows the config's own object, so themes
            // are matched by Id.
            Assert.Same(KeyboardThemeConfig.Themes[0], panel.SelectTheme);

            var picked = KeyboardThemeConfig.Themes[1];
            // Setting the pick fetches the theme's images. The assertions right after it show the
            // fetch has already finished by then.
            panel.SelectTheme = picked;
            var theme = keyboard.ExtStyle.Theme;
            Assert.Equal(picked.Id, theme.Id);
            Assert.Equal(picked.ThemeColor, theme.ThemeColor);
            var images = new[]
            {
                theme.BackImage, theme.NormalButtonBack, theme.NormalButtonPressedBack, theme.WhiteKeyNormalBack,
                theme.WhiteKeyPressedBack, theme.BlackKeyNormalBack, theme.BlackKeyPressedBack, theme.SwitchBack,
                theme.SwitchButtonBack, theme.ReturnButtonIcon
            };
            // Each of the ten images is saved as its own file.
            Assert.Equal(10, images.Distinct().Count());
            Assert.All(images, image =>
            {
                Assert.Equal(Folder, Path.GetDirectoryName(image));
                Assert.True(File.Exists(image));
            });
            Assert.False(panel.IsDownloading);

            panel.Show();
            Assert.Same(picked, panel.SelectTheme);

            // A keyboard whose theme is gone from the config shows no pick and keeps its theme.
            keyboard.ExtStyle.Theme = new MusicKeyboardTheme { Id = -1 };
            panel.Show();
            Assert.Null(panel.SelectTheme);
            // With no matching Id the panel picks nothing and leaves the keyboard's theme alone.
            Assert.Equal(-1, keyboard.ExtStyle.Theme.Id);
        }
    }
}
