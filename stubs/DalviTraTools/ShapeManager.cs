// Stands in for the host editor: the contracts a shape plug-in implements.
using System.Collections.Generic;
using System.Windows.Controls;

namespace DalviTra
{
    public interface IShapeManager
    {
        ShapeType ShapeType { get; }
        List<string> GetUsedResources(Shape shape);
        IShapeBaseVM CreateShapeVM();
        UserControl CreateShapeView();
    }

    public interface IShapeDropCreate
    {
        bool IfSetLocation { get; }
        Shape CreateDefaultShape(ShapeButton shapeButton);
    }

    public interface IShapeAttribute
    {
        UserControl CreateAttributeView(string attributeType);
        void ShowAttribute(string type = null);
    }
}
