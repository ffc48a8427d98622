/*
 * Code-behind for the keyboard shape on the canvas: it passes key presses to the view model's
 * KeyDownCommand, and focus events keep the view model's IsOnFocus flag current.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// MusicKeyboardShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicKeyboardShapeView : UserControl
    {

        public MusicKeyboardShapeView()
        {
            InitializeComponent();
        }

        private void EventSetter_OnHandler(object sender, RoutedEventArgs e)
        {
			// The clicked KeyButton's CommandParameter is the key name sent to KeyDownCommand.
			// Nothing runs when the command is null, and a DataContext of another type throws on
			// the cast.
			var keyName = ((KeyButton)sender).CommandParameter;
			((MusicKeyboardShapeVM)DataContext).KeyDownCommand?.Execute(keyName);
        }

	    private void UserControl_Loaded(object sender, RoutedEventArgs e)
	    {
		    // Focus() returns true only when focus was actually taken, so IsOnFocus is set on load
		    // only in that case.
		    if (Focus())
		    {
			    ((MusicKeyboardShapeVM) DataContext).IsOnFocus = true;
		    }
	    }

	    /// <summary>
	    /// GotFocus and LostFocus are bubbling routed events, so focus changes inside child
	    /// elements also reach these handlers.
	    /// </summary>
	    private void UserControl_LostFocus(object sender, RoutedEventArgs e)
	    {
			((MusicKeyboardShapeVM)DataContext).IsOnFocus = false;
	    }

	    private void UserControl_GotFocus(object sender, RoutedEventArgs e)
	    {
			((MusicKeyboardShapeVM)DataContext).IsOnFocus = true;
		}
	}
}
