// Stands in for the host editor: its reflection helper.
using System.Reflection;

namespace DalviTra.ShapeBase
{
    public static class CaretHelper
    {
        public static PropertyInfo GetPrivateProperty(object obj, string name)
        {
            return obj.GetType().GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }
    }
}
