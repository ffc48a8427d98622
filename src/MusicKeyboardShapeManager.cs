/*
 * Provides the music keyboard shape type to the shape framework through a MEF export. It creates
 * the shape's view model, canvas view and "format" attribute view, lists the theme images a shape
 * uses, and builds a default shape. A default shape spans the presentation width at a 16:9 ratio,
 * is centred on the origin and is locked. It takes its theme from the first entry of
 * KeyboardThemeConfig.Themes, using the ten theme images once they are downloaded into the
 * presentation.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using DalviTra.MusicEditor;

namespace DalviTra
{
	/// <summary>
	/// Exported under the contract name "IShapeManager", so composition code that imports that name
	/// and type finds this manager without a direct reference.
	/// </summary>
	[Export("IShapeManager", typeof(IShapeManager))]
	public class MusicKeyboardShapeManager : IShapeManager, IShapeDropCreate, IShapeAttribute
    {
	    public ShapeType ShapeType
	    {
	        get { return ShapeType.MusicKeyboard; }
	    }

	    /// <summary>
	    /// The direct cast throws InvalidCastException if extensionStyle holds another type. Each
	    /// of the ten theme image fields is added in a fixed order when it is non-empty. Null or
	    /// empty fields are skipped and duplicates are kept, so a path used by two fields appears
	    /// twice.
	    /// </summary>
	    public List<string> GetUsedResources(Shape shape)
	    {
	        var resources = new List<string>();
	        var keyboardShape = (MusicKeyboardShapeExtStyle)shape.extensionStyle;
	        if (!string.IsNullOrEmpty(keyboardShape.Theme.BackImage))
	        {
	            resources.Add(keyboardShape.Theme.BackImage);
	        }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.NormalButtonBack))
            {
                resources.Add(keyboardShape.Theme.NormalButtonBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.NormalButtonPressedBack))
	        {
	            resources.Add(keyboardShape.Theme.NormalButtonPressedBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.WhiteKeyNormalBack))
            {
                resources.Add(keyboardShape.Theme.WhiteKeyNormalBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.WhiteKeyPressedBack))
            {
                resources.Add(keyboardShape.Theme.WhiteKeyPressedBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.BlackKeyNormalBack))
            {
                resources.Add(keyboardShape.Theme.BlackKeyNormalBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.BlackKeyPressedBack))
            {
                resources.Add(keyboardShape.Theme.BlackKeyPressedBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.SwitchBack))
            {
                resources.Add(keyboardShape.Theme.SwitchBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.SwitchButtonBack))
            {
                resources.Add(keyboardShape.Theme.SwitchButtonBack);
            }
            if (!string.IsNullOrEmpty(keyboardShape.Theme.ReturnButtonIcon))
            {
                resources.Add(keyboardShape.Theme.ReturnButtonIcon);
            }
            return resources;
	    }

	    public IShapeBaseVM CreateShapeVM()
	    {
	        return new MusicKeyboardShapeVM();
        }

	    public UserControl CreateShapeView()
	    {
	        return new MusicKeyboardShapeView();
        }

	    public UserControl CreateAttributeView(string attributeType)
		{
            // Only the exact, case-sensitive key "format" yields a view; any other attribute type,
            // including null, returns null.
            if (attributeType == "format")
            {
                return new MusicKeyboardEditorView();
            }
            return null;
        }

	    public void ShowAttribute(string type = null)
	    {
            // Opens the shared editor view model, the same instance MusicKeyboardEditorView uses
            // as its DataContext.
            EditorInstance<MusicKeyboardEditorVM>.Instance.Show();
        }
        public bool IfSetLocation { get { return false; } }

		public Shape CreateDefaultShape(ShapeButton shapeButton)
		{
            // Starts from a blank keyboard shape; its extension style is replaced only inside the
            // download callback below.
            var shape = Shape.BlankShape(ShapeType.MusicKeyboard);
		    //宽和高比率
		    double width = PrepareGlobalParams.CurrentPresentation.width;
		    double ratio = 16.0/9;
		    double height = PrepareGlobalParams.CurrentPresentation.GetHeight();
		    // Height comes from the width at 16:9. For example, width 1600 gives height 900 and a
		    // rectangle at (-800, -450) sized 1600 by 900, centred on the origin.
		    height = width/ratio;
		    shape.shapeStyle.SetRect(width/-2, height/-2, width, height);
		    shape.shapeStyle.IsLock = true;
		    shape.shapeStyle.Background = "#77CCF4"; 
		    // Themes[0] is the default theme. Its ten image paths are requested in the order that
		    // the callback indices 0 to 9 read back.
		    var defaultTheme = KeyboardThemeConfig.Themes[0];
            HttpDownloadHelper.DownloadImagesToPresentation(new List<string>()
            {
                defaultTheme.BackImage, defaultTheme.BlackKeyNormalBack, defaultTheme.BlackKeyPressedBack,
                defaultTheme.NormalButtonBack, defaultTheme.NormalButtonPressedBack, defaultTheme.WhiteKeyNormalBack,
                defaultTheme.WhiteKeyPressedBack, defaultTheme.SwitchBack, defaultTheme.SwitchButtonBack, defaultTheme.ReturnButtonIcon
            }, imageLst =>
            {
                // If the callback gets null, the shape keeps the extension style BlankShape gave
                // it.
                if (imageLst != null)
                {
                    // A returned list with fewer than ten entries throws when the image fields are set.
                    var musicKeyboardShapeExtStyle = new MusicKeyboardShapeExtStyle();
                    var newKeyboardTheme = new MusicKeyboardTheme();
                    // Id, name, theme colour and thumbnail are copied from the default theme. Each
                    // image field takes the downloaded entry at the matching request position; for
                    // example, imageLst[1] becomes BlackKeyNormalBack.
                    newKeyboardTheme.Id = defaultTheme.Id;
                    newKeyboardTheme.Name = defaultTheme.Name;
                    newKeyboardTheme.ThemeColor = defaultTheme.ThemeColor;
                    newKeyboardTheme.BackImage = imageLst[0];
                    newKeyboardTheme.BlackKeyNormalBack = imageLst[1];
                    newKeyboardTheme.BlackKeyPressedBack = imageLst[2];
                    newKeyboardTheme.NormalButtonBack = imageLst[3];
                    newKeyboardTheme.NormalButtonPressedBack = imageLst[4];
                    newKeyboardTheme.WhiteKeyNormalBack = imageLst[5];
                    newKeyboardTheme.WhiteKeyPressedBack = imageLst[6];
                    newKeyboardTheme.SwitchBack = imageLst[7];
                    newKeyboardTheme.SwitchButtonBack = imageLst[8];
                    newKeyboardTheme.ReturnButtonIcon = imageLst[9];
                    newKeyboardTheme.Thumbnail = defaultTheme.Thumbnail;
                    musicKeyboardShapeExtStyle.Theme = newKeyboardTheme;
                    // A new extension style is assigned rather than the existing one edited, so
                    // the shape points at the downloaded images only once this line has run.
                    shape.extensionStyle = musicKeyboardShapeExtStyle;
                }
            });
			return shape;
		}
        /// <summary>
        /// Builds the same default shape as CreateDefaultShape, but as a static method with no
        /// ShapeButton, so code without a manager instance can create one.
        /// </summary>
        public static Shape GetMusicKeyboardShape()
        {
            var shape = Shape.BlankShape(ShapeType.MusicKeyboard);
            //宽和高比率
            double width = PrepareGlobalParams.CurrentPresentation.width;
            double ratio = 16.0 / 9;
            double height = PrepareGlobalParams.CurrentPresentation.GetHeight();
            height = width / ratio;
            shape.shapeStyle.SetRect(width / -2, height / -2, width, height);
            shape.shapeStyle.IsLock = true;
            shape.shapeStyle.Background = "#77CCF4";
            // Uses the same request order and index mapping as CreateDefaultShape; the two
            // mappings must stay identical.
            var defaultTheme = KeyboardThemeConfig.Themes[0];
            HttpDownloadHelper.DownloadImagesToPresentation(new List<string>()
            {
                defaultTheme.BackImage, defaultTheme.BlackKeyNormalBack, defaultTheme.BlackKeyPressedBack,
                defaultTheme.NormalButtonBack, defaultTheme.NormalButtonPressedBack, defaultTheme.WhiteKeyNormalBack,
                defaultTheme.WhiteKeyPressedBack, defaultTheme.SwitchBack, defaultTheme.SwitchButtonBack, defaultTheme.ReturnButtonIcon
            }, imageLst =>
            {
                // A null list leaves the shape as BlankShape built it.
                if (imageLst != null)
                {
                    var musicKeyboardShapeExtStyle = new MusicKeyboardShapeExtStyle();
                    var newKeyboardTheme = new MusicKeyboardTheme();
                    newKeyboardTheme.Id = defaultTheme.Id;
                    newKeyboardTheme.Name = defaultTheme.Name;
                    newKeyboardTheme.ThemeColor = defaultTheme.ThemeColor;
                    newKeyboardTheme.BackImage = imageLst[0];
                    newKeyboardTheme.BlackKeyNormalBack = imageLst[1];
                    newKeyboardTheme.BlackKeyPressedBack = imageLst[2];
                    newKeyboardTheme.NormalButtonBack = imageLst[3];
                    newKeyboardTheme.NormalButtonPressedBack = imageLst[4];
                    newKeyboardTheme.WhiteKeyNormalBack = imageLst[5];
                    newKeyboardTheme.WhiteKeyPressedBack = imageLst[6];
                    newKeyboardTheme.SwitchBack = imageLst[7];
                    newKeyboardTheme.SwitchButtonBack = imageLst[8];
                    newKeyboardTheme.ReturnButtonIcon = imageLst[9];
                    newKeyboardTheme.Thumbnail = defaultTheme.Thumbnail;
                    musicKeyboardShapeExtStyle.Theme = newKeyboardTheme;
                    shape.extensionStyle = musicKeyboardShapeExtStyle;
                }
            });
            return shape;
        }
    }
}
