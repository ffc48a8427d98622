/*
 * Shows one note on a canvas and redraws it in full each time Note is set. The coercion callback
 * passes the incoming model to DrawNote. DrawNote clears the canvas and lays out the Misc and
 * Symbol glyphs side by side in a panel, set START_H below the model's Y. DrawStaff then adds
 * ledger lines, but only for a fixed set of exact Y values. A null model leaves the canvas empty.
 */
using System.Windows;
using System.Windows.Controls;
using DalviTra.ShapeBase;

namespace DalviTra
{
    /// <summary>
    /// FreeMusicNote.xaml 的交互逻辑
    /// </summary>
    public partial class FreeMusicNote : UserControl
    {
        /// <summary>
        /// Drawing happens in the coercion callback, so the canvas is rebuilt whenever the value is
        /// set, including when the same model is set again.
        /// </summary>
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(MusicNoteModel), typeof(FreeMusicNote),
                new PropertyMetadata
                {
                    DefaultValue = null,
                    CoerceValueCallback = (d, baseValue) =>
                    {
                        FreeMusicNote item = (FreeMusicNote)d;
                        var value = (MusicNoteModel)baseValue;
                        // This runs before the new value is stored, so Note still returns the
                        // previous model here; DrawNote therefore takes the model as a parameter.
                        item.DrawNote(value);
                        return value;
                    }
                }
            );

        public MusicNoteModel Note
        {
            get { return (MusicNoteModel)GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }

        public FreeMusicNote()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offset added to the model's Y to get the canvas top, e.g. Y -140 places the glyph panel
        /// at -105.
        /// </summary>
        private const int START_H = 35;

        private static FrameworkElement GetStaffY(double y)
        {
            return MusicKeyboardHelper.GetStaff(y, START_H, 60);
        }

        private void DrawNote(MusicNoteModel model)
        {
            // Clearing first keeps glyphs and ledger lines from a previous model from piling up.
            canvas.Children.Clear();
            if (model == null)
            {
                return;
            }

            FrameworkElement misc = MusicKeyboardHelper.GetBravura(model.Misc, 30, new Thickness(-7, 0, 0, 0));
            FrameworkElement symbol = MusicKeyboardHelper.GetBravura(model.Symbol, new Thickness(6, 0, 0, 0));

            StackPanel panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(8, 0, 0, 0)
            };
            // Misc comes before Symbol, so in the horizontal panel it sits to the left of it.
            panel.Children.Add(misc);
            panel.Children.Add(symbol);
            //必须放在基准点上
            Canvas.SetTop(panel, model.Y + START_H);
            canvas.Children.Add(panel);

            // Ledger lines are added after the panel, so they come later in the canvas children
            // and draw on top of the glyphs.
            DrawStaff(model.Y);
        }

        private void DrawStaff(double y)
        {
            // Only these exact values match. For example, Y -150 adds lines at -140 and -120, and
            // Y 30 adds lines at 20 and 0. Any other Y, such as -100 or 15, gets no ledger lines.
            switch (y)
            {
                case -160:
                    canvas.Children.Add(GetStaffY(-160));
                    canvas.Children.Add(GetStaffY(-140));
                    canvas.Children.Add(GetStaffY(-120));
                    break;
                case -150:
                case -140:
                    canvas.Children.Add(GetStaffY(-140));
                    canvas.Children.Add(GetStaffY(-120));
                    break;
                case -130:
                case -120:
                    canvas.Children.Add(GetStaffY(-120));
                    break;
                case 0:
                case 10:
                    canvas.Children.Add(GetStaffY(0));
                    break;
                case 20:
                case 30:
                    canvas.Children.Add(GetStaffY(20));
                    canvas.Children.Add(GetStaffY(0));
                    break;
                case 40:
                    canvas.Children.Add(GetStaffY(40));
                    canvas.Children.Add(GetStaffY(20));
                    canvas.Children.Add(GetStaffY(0));
                    break;
            }
        }
    }
}
