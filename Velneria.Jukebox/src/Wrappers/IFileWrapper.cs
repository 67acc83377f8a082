/*
 * Abstracts a file with a settable folder path, asynchronous reading of its lines and writing of
 * its whole text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velneria.Jukebox.Wrappers
{
    public interface IFileWrapper
    {
        string FolderPath { get; set; }

        Task<List<string>> ReadLinesAsync();

        Task WriteTextAsync(string content);
    }
}
