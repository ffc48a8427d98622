/*
 * A plain record of strings. Config themes hold image paths relative to the application folder and
 * a pack URI thumbnail. A picked theme is copied to the keyboard with its ten images fetched into
 * the presentation folder, and Id matches it back to the config.
 */
namespace DalviTra
{
    /// <summary>A keyboard theme: its colour and the addresses of its ten images.</summary>
    public class MusicKeyboardTheme
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ThemeColor { get; set; }
        public string BackImage { get; set; }
        public string NormalButtonBack { get; set; }
        public string NormalButtonPressedBack { get; set; }
        public string WhiteKeyNormalBack { get; set; }
        public string WhiteKeyPressedBack { get; set; }
        public string BlackKeyNormalBack { get; set; }
        public string BlackKeyPressedBack { get; set; }
        public string SwitchBack { get; set; }
        public string SwitchButtonBack { get; set; }
        public string ReturnButtonIcon { get; set; }
        public string Thumbnail { get; set; }
    }
}
