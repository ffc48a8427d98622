// Stands in for the host editor: the base of a shape's view model and the current selection.
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace DalviTra
{
    public interface IShapeBaseVM
    {
        Shape Shape { get; set; }
        void OnDataLoaded();
        void OnUnUsed();
    }

    public class ShapeBaseVM : ViewModelBase, IShapeBaseVM
    {
        private Shape shape;

        public Shape Shape
        {
            get { return shape; }
            set { Set(ref shape, value); }
        }

        /// <summary>Called by the host once Shape holds the saved shape.</summary>
        public virtual void OnDataLoaded()
        {
        }

        /// <summary>Called by the host before the shape's view goes away.</summary>
        public virtual void OnUnUsed()
        {
        }
    }

    public static class SelectShapeVMManager
    {
        public static List<IShapeBaseVM> CurrentSelectShapeVMs = new List<IShapeBaseVM>();
    }
}
