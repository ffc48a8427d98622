/*
 * A user control whose content comes entirely from its markup; the constructor only loads it.
 */
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// MusicStaff.xaml 的交互逻辑
    /// </summary>
    public partial class MusicStaff : UserControl
    {
        public MusicStaff()
        {
            InitializeComponent();
        }
    }
}
