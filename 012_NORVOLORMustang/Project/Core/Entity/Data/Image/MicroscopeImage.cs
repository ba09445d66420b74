using System.Globalization;
using System.IO;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Project.Core.Entity.Data.Image
{
    /// <summary>
    /// An image acquired on the microscope, with its pixel values row by row.
    /// </summary>
    public class MicroscopeImage : ImageData
    {
        /// <summary>The pixel values, ImageWidth a row.</summary>
        public float[] Values { get; set; }

        /// <summary>Writes the pixel values to the file, a row a line, separated by the delimiter.</summary>
        public void OutputRawData(object project, string delimiter, string fileName)
        {
            using (var writer = new StreamWriter(fileName))
            {
                OutputRawData(project, delimiter, writer);
            }
        }

        /// <summary>Writes the pixel values, a row a line, separated by the delimiter.</summary>
        public void OutputRawData(object project, string delimiter, TextWriter writer)
        {
            for (int y = 0; y < ImageHeight; y++)
            {
                for (int x = 0; x < ImageWidth; x++)
                {
                    if (x > 0)
                    {
                        writer.Write(delimiter);
                    }

                    writer.Write(Values[y * ImageWidth + x].ToString(CultureInfo.InvariantCulture));
                }

                writer.WriteLine();
            }
        }
    }
}
