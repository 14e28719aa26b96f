using System;
using System.IO;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;
using Xunit;

namespace Welvidor.RevitAPI.Tests
{
    public class AnnotationTests
    {
        [Fact]
        public void ImageTypeIsMadeFromAnExistingImageFileOnly()
        {
            var doc = new Document("Sheets");
            var dir = Path.Combine(Path.GetTempPath(), "welvidor-images-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // a 1x1 PNG
                var png = Path.Combine(dir, "logo.png");
                File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
                var text = Path.Combine(dir, "notes.txt");
                File.WriteAllText(text, "not an image");

                var imageType = ImageTypeHelpers.Create(doc, png);

                Assert.Same(imageType, doc.GetElement(imageType.Id));
                Assert.Equal("logo.png", imageType.Name);
                Assert.Equal(png, imageType.Path);
                Assert.Equal(ImageTypeSource.Link, imageType.Source);
                Assert.Null(ImageTypeHelpers.Create(doc, Path.Combine(dir, "missing.png")));
                Assert.Null(ImageTypeHelpers.Create(doc, text));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
