/*
 * Contract that takes file bytes and a name, writes a PDF or XML file, and returns a string.
 */
namespace FenreTra.Portable.Interfaces
{
    public interface IFiles
    {
        string DownloadPdfFile(byte[] bytes, string Name);
        string DownloadXMLFile(byte[] bytes, string Name);

    }
}
