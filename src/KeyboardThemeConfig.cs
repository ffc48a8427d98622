using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// The shipped settings. Theme images are files beside the plug-in, addressed relative to the
    /// application folder; thumbnails are resources of the plug-in.
    /// </summary>
    public static class KeyboardThemeConfig
    {
        /// <summary>The General MIDI program the keyboard plays: 0 is the piano.</summary>
        public static int Instrument = 0;

        /// <summary>The first theme is the default.</summary>
        public static List<MusicKeyboardTheme> Themes = new List<MusicKeyboardTheme>
        {
            GetTheme(1, "经典橙", "#ED7139", "Classic"),
            GetTheme(2, "海洋蓝", "#2F80C8", "Ocean"),
        };

        private static MusicKeyboardTheme GetTheme(int id, string name, string themeColor, string folder)
        {
            var path = "KeyboardThemes/" + folder + "/";
            return new MusicKeyboardTheme
            {
                Id = id,
                Name = name,
                ThemeColor = themeColor,
                BackImage = path + "BackImage.png",
                NormalButtonBack = path + "NormalButtonBack.png",
                NormalButtonPressedBack = path + "NormalButtonPressedBack.png",
                WhiteKeyNormalBack = path + "WhiteKeyNormalBack.png",
                WhiteKeyPressedBack = path + "WhiteKeyPressedBack.png",
                BlackKeyNormalBack = path + "BlackKeyNormalBack.png",
                BlackKeyPressedBack = path + "BlackKeyPressedBack.png",
                SwitchBack = path + "SwitchBack.png",
                SwitchButtonBack = path + "SwitchButtonBack.png",
                ReturnButtonIcon = path + "ReturnButtonIcon.png",
                Thumbnail = "pack://application:,,,/MusicKeyboard;component/" + path + "Thumbnail.png",
            };
        }
    }
}
