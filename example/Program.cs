/*
 * Hosts the keyboard plug-in in a bare WPF window: MEF finds the plug-in's shape manager, which
 * supplies a default shape, a view model and view for it, and an attribute panel. The presentation
 * is set before the shape is made, the shape is assigned before OnDataLoaded, and the view model
 * is selected before the panel is shown. Closing the window calls OnUnUsed so the keyboard writes
 * its state back to the shape.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DalviTra;

namespace Example
{
    /// <summary>
    /// Does the host editor's part and no more: loads the keyboard plug-in through MEF, inserts a
    /// keyboard, shows it with its attribute panel and sends it the window's keys.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var application = new Application();
            var catalog = new AssemblyCatalog(typeof(MusicKeyboardShapeManager).Assembly);
            // GetExportedValue throws unless exactly one export has the contract name
            // IShapeManager.
            var manager = new CompositionContainer(catalog).GetExportedValue<IShapeManager>("IShapeManager");

            PrepareGlobalParams.CurrentPresentation = new Presentation
            {
                width = 1600,
                height = 900,
                folder = Path.Combine(Path.GetTempPath(), "MusicKeyboardExample"),
            };
            var shape = ((IShapeDropCreate)manager).CreateDefaultShape(new ShapeButton());

            var shapeVM = manager.CreateShapeVM();
            shapeVM.Shape = shape;
            shapeVM.OnDataLoaded();
            var shapeView = manager.CreateShapeView();
            shapeView.DataContext = shapeVM;

            SelectShapeVMManager.CurrentSelectShapeVMs.Add(shapeVM);
            MessengerHelper.Send(CommonEvents.SelectShape, shape.id);
            var attribute = (IShapeAttribute)manager;
            var attributeView = attribute.CreateAttributeView("format");
            attribute.ShowAttribute();

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Column 0 takes the remaining width; the attribute panel gets a fixed 200.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
            grid.Children.Add(shapeView);
            Grid.SetColumn(attributeView, 1);
            grid.Children.Add(attributeView);

            var window = new Window { Title = "Music keyboard", Width = 1100, Height = 640, Content = grid };
            // Keys reach the keyboard only as KeyDown messages carrying the KeyEventArgs.
            window.KeyDown += (sender, e) => MessengerHelper.Send(CommonEvents.KeyDown, e);
            window.Closing += (sender, e) => shapeVM.OnUnUsed();
            application.Run(window);
        }
    }
}
