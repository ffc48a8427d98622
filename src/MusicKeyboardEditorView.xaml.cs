/*
 * Code-behind for the keyboard editor panel: it binds to the shared MusicKeyboardEditorVM instance
 * and passes mouse-wheel input on to the element named ListBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// MusicKeyboardEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicKeyboardEditorView : UserControl
    {
        public MusicKeyboardEditorView()
        {
            InitializeComponent();
            DataContext = EditorInstance<MusicKeyboardEditorVM>.Instance;
        }
        //当MouseWheel事件被触发时候，被调用
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the device, timestamp and delta into a new MouseWheel event raised on
            // ListBox, with the sender as source. The original event is not marked handled, so it
            // keeps routing too.
            MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };
            ListBox.RaiseEvent(arg);
        }
    }
}
