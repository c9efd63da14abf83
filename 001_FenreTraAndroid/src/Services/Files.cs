// Stands in for the Android download folder: files go under Download/ in the data folder.
using System.IO;
using FenreTra.Portable.Interfaces;

namespace FenreTra.Android
{
    public class Files : IFiles
    {
        public string DownloadPdfFile(byte[] bytes, string Name) => Save(bytes, Name);

        public string DownloadXMLFile(byte[] bytes, string Name) => Save(bytes, Name);

        static string Save(byte[] bytes, string name)
        {
            var folder = Path.Combine(MainActivity.DataFolder, "Download");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Path.GetFileName(name));
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
