// Stand-in for Revit's API (Autodesk.Revit.DB): image types made from image files. Revit can't be had here.
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ImageTypeSource { Import, Link }

    public partial class ImageTypeOptions
    {
        /// <summary>
        /// This stub ignores useRelativePath; Revit's ImageTypeOptions keeps it as its
        /// UseRelativePath property.
        /// </summary>
        public ImageTypeOptions(string path, bool useRelativePath, ImageTypeSource sourceType) { Path = path; SourceType = sourceType; }
        public string Path { get; }
        public ImageTypeSource SourceType { get; }
    }

    public partial class ImageType : ElementType
    {
        private static readonly string[] imageExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };

        public string Path { get; private set; }
        public ImageTypeSource Source { get; private set; }

        public static ImageType Create(Document document, ImageTypeOptions options)
        {
            if (!File.Exists(options.Path))
                throw new Autodesk.Revit.Exceptions.ApplicationException($"The image file '{options.Path}' doesn't exist.");
            if (!imageExtensions.Contains(System.IO.Path.GetExtension(options.Path).ToLowerInvariant()))
                throw new Autodesk.Revit.Exceptions.ApplicationException($"'{options.Path}' is not an image file.");
            return document.AddElement(new ImageType { Name = System.IO.Path.GetFileName(options.Path), Path = options.Path, Source = options.SourceType });
        }
    }
}
