// Stands in for the host editor: the open presentation and the editor's state.
namespace DalviTra
{
    public class Presentation
    {
        public double width;
        public double height;
        /// <summary>The folder the presentation's resources are saved in.</summary>
        public string folder;

        public double GetHeight()
        {
            return height;
        }
    }

    public static class PrepareGlobalParams
    {
        public static Presentation CurrentPresentation;
        public static bool IsOpenSolutionView;
    }
}
