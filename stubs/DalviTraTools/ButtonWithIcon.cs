// Stands in for the host editor: its icon button, a plain Button here.
using System.Windows.Controls;

namespace DalviTra
{
    public class ButtonWithIcon : Button
    {
    }
}
