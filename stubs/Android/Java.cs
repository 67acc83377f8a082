// Stand-in for the Java.IO types the head uses, over .NET's files and streams.
using System;
using System.IO;

namespace Java.IO
{
    public class IOException : Exception
    {
        public IOException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class File
    {
        /// <summary>
        /// Also resolves . and .. parts, which Java's getAbsolutePath keeps.
        /// </summary>
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public string AbsolutePath { get; }
    }

    public sealed class FileDescriptor
    {
        internal FileDescriptor(Stream stream) => Stream = stream;

        internal Stream Stream { get; }
    }

    public sealed class FileOutputStream : IDisposable
    {
        private readonly FileDescriptor _fileDescriptor;

        public FileOutputStream(FileDescriptor fileDescriptor) => _fileDescriptor = fileDescriptor;

        public void Write(byte[] buffer) => _fileDescriptor.Stream.Write(buffer, 0, buffer.Length);
        /// <summary>
        /// Only flushes and leaves the stream open, unlike Java's close, which also closes the
        /// descriptor.
        /// </summary>
        public void Close()
        {
            if (_fileDescriptor.Stream.CanWrite)
            {
                _fileDescriptor.Stream.Flush();
            }
        }

        public void Dispose() => Close();
    }

    public class Reader : IDisposable
    {
        internal Reader(TextReader textReader) => TextReader = textReader;

        internal TextReader TextReader { get; }

        public void Dispose() => TextReader.Dispose();
    }

    public class InputStreamReader : Reader
    {
        public InputStreamReader(Stream stream) : base(new StreamReader(stream))
        {
        }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader reader) : base(reader.TextReader)
        {
        }

        public string ReadLine() => TextReader.ReadLine();
    }
}
