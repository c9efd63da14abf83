/*
 * Contract for printing the file identified by the given file name.
 */
namespace FenreTra.Portable.Interfaces
{
    public interface IPrintService
    {
        void Print(string fileName);
    }
}
