/*
 * Lists the keyboard themes from KeyboardThemeConfig and applies the chosen one to the selected
 * music-keyboard shape. Show reloads the list and preselects the theme whose Id matches the
 * selected keyboard's current theme, or else the first theme. Picking a different theme while a
 * keyboard shape with an extension style is selected starts a download of the theme's ten images.
 * When the download succeeds, a copy of the theme that points at the downloaded images is assigned
 * to that shape's style. IsDownloading rejects any further theme change until the download
 * callback runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalviTra
{
    public class MusicKeyboardEditorVM : EditorInstance<MusicKeyboardEditorVM>
    {
        /// <summary>
        /// Subscribes to TransformUpdate, keeps this object as the shared instance and registers it
        /// as a page.
        /// </summary>
        public MusicKeyboardEditorVM()
        {
            Register(new List<object> { PrepareEvents.TransformUpdate });
            instance = this;
            RegisterPage(this);
        }

        /// <summary>
        /// True from the start of a theme download until its callback runs, and while true the
        /// SelectTheme setter discards every assignment.
        /// </summary>
        private bool isDownloading;

        public bool IsDownloading
        {
            get { return isDownloading; }
            set { Set(ref isDownloading, value); }
        }

        private ObservableCollection<MusicKeyboardTheme> themes;

        /// <summary>
        /// 种类
        /// </summary>
        public ObservableCollection<MusicKeyboardTheme> Themes
        {
            get { return themes; }
            set
            {
                Set(ref themes, value);
            }
        }

        private MusicKeyboardTheme selectTheme;

        /// <summary>
        /// 种类
        /// </summary>
        public MusicKeyboardTheme SelectTheme
        {
            get { return selectTheme; }
            set
            {
                // A pick made during a download is dropped entirely rather than queued, so
                // selectTheme keeps its old value.
                if (IsDownloading == true)
                {
                    return;
                }
                // A null pick (the keyboard's theme is not in the config) has nothing to download.
                if (value != null && value != selectTheme)
                {
                    // Only the first selected shape is looked at, and it must be a music keyboard
                    // that already has an extension style.
                    if (SelectShapeVMManager.CurrentSelectShapeVMs.Any()==true)
                    {
                        var selectKeyboard=SelectShapeVMManager.CurrentSelectShapeVMs[0];
                        if(selectKeyboard is MusicKeyboardShapeVM musicKeyboard&&musicKeyboard.Shape.extensionStyle != null)
                        {
                           
                            // Set before the download starts so that theme picks made while it
                            // runs are rejected.
                            IsDownloading = true;
                            //下载资源包
                            HttpDownloadHelper.DownloadImagesToPresentation(new List<string>() {
                                value.BackImage,
                                value.BlackKeyNormalBack,
                                value.BlackKeyPressedBack,
                                value.NormalButtonBack,
                                value.NormalButtonPressedBack,
                                value.WhiteKeyNormalBack,
                                value.WhiteKeyPressedBack,
                                value.SwitchBack,
                                value.SwitchButtonBack,
                                value.ReturnButtonIcon
                            }, (list) =>
                            {
                                // A null result leaves the shape's theme unchanged, but
                                // selectTheme still becomes the new value because the Set below
                                // does not wait for the download.
                                if (list != null)
                                {
                                    // A new object is built so that the config entry keeps its own
                                    // image sources. Id, name, colour and thumbnail are copied
                                    // unchanged, and only the ten images take the downloaded
                                    // values.
                                    MusicKeyboardTheme theme = new MusicKeyboardTheme();
                                    theme.Id = value.Id;
                                    theme.Name = value.Name;
                                    theme.ThemeColor = value.ThemeColor;
                                    theme.BackImage = list[0];
                                    theme.BlackKeyNormalBack = list[1];
                                    theme.BlackKeyPressedBack = list[2];
                                    theme.NormalButtonBack = list[3];
                                    theme.NormalButtonPressedBack = list[4];
                                    theme.WhiteKeyNormalBack = list[5];
                                    theme.WhiteKeyPressedBack = list[6];
                                    theme.SwitchBack = list[7];
                                    theme.SwitchButtonBack = list[8];
                                    theme.ReturnButtonIcon = list[9];
                                    theme.Thumbnail = value.Thumbnail;
                                    (musicKeyboard.Shape.extensionStyle as MusicKeyboardShapeExtStyle).Theme = theme;
                                }
                                // Cleared whether or not the download returned a list, so a failed
                                // download does not lock the selector.
                                IsDownloading = false;
                            });
                        }
                    }
                }
                // Runs for null, unchanged and keyboard-less picks too, so the selection updates
                // even when nothing is downloaded.
                Set(ref selectTheme, value);
            }
        }

        public override void RaiseProperty()
        {
        }
        public override void Show()
        {
            base.Show();
            // Rebuilt on every Show, so the list always follows the current contents and order of
            // KeyboardThemeConfig.Themes.
            Themes = new ObservableCollection<MusicKeyboardTheme>(KeyboardThemeConfig.Themes);
            if (SelectShapeVMManager.CurrentSelectShapeVMs.Any() == true)
            {
                var selectKeyboard = SelectShapeVMManager.CurrentSelectShapeVMs[0];
                if (selectKeyboard is MusicKeyboardShapeVM musicKeyboard && musicKeyboard.Shape.extensionStyle != null)
                {
                    // Returns here so the first-theme fallback below cannot replace the keyboard's
                    // own theme. If selectTheme held a different object, this assignment also
                    // downloads the matched theme again and reassigns it to the shape.
                    SelectTheme = Themes.FirstOrDefault(x => x.Id == (musicKeyboard.Shape.extensionStyle as MusicKeyboardShapeExtStyle).Theme.Id);
                    return;
                }
            }
            // Reached only when no suitable keyboard is selected, so this pick changes the
            // highlighted theme without starting a download.
            SelectTheme = Themes.FirstOrDefault();
            
        }
    }
}
