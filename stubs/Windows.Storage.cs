// Stand-in for the Windows Runtime's app storage (Windows.Storage), which can't be had off Windows.
// LocalSettings is kept in memory for the process; LocalFolder is a real folder under the system's
// temp folder, and its streams are real file streams. The async members are Tasks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum ApplicationDataCreateDisposition
    {
        Always = 0,
    }

    public enum FileAccessMode
    {
        ReadWrite = 1,
    }

    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();

        public StorageFolder LocalFolder { get; } = new StorageFolder(Path.Combine(Path.GetTempPath(), "LocalFolder"));
    }

    public sealed class ApplicationDataContainer
    {
        private readonly Dictionary<string, ApplicationDataContainer> _containers = new Dictionary<string, ApplicationDataContainer>();

        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, ApplicationDataContainer> Containers
        {
            get { return _containers; }
        }

        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            ApplicationDataContainer container;
            if (!_containers.TryGetValue(name, out container))
                container = _containers[name] = new ApplicationDataContainer();
            return container;
        }

        public void DeleteContainer(string name)
        {
            _containers.Remove(name);
        }
    }

    public sealed class StorageFolder
    {
        private readonly string _path;

        public StorageFolder(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Fails when the file already exists, as the platform's call does without a collision option.
        /// </summary>
        public Task<StorageFile> CreateFileAsync(string desiredName)
        {
            Directory.CreateDirectory(_path);
            string path = Path.Combine(_path, desiredName);
            new FileStream(path, FileMode.CreateNew).Dispose();
            return Task.FromResult(new StorageFile(path));
        }
    }

    public sealed class StorageFile
    {
        private readonly string _path;

        public StorageFile(string path)
        {
            _path = path;
        }

        /// <summary>
        /// accessMode is ignored, so the file is always opened for reading and writing; on the
        /// platform, Read mode opens it read-only.
        /// </summary>
        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            return Task.FromResult<IRandomAccessStream>(new FileRandomAccessStream(new FileStream(_path, FileMode.Open, FileAccess.ReadWrite)));
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IOutputStream : IDisposable
    {
        Task<bool> FlushAsync();
    }

    public interface IRandomAccessStream : IDisposable
    {
        IOutputStream GetOutputStreamAt(ulong position);
    }

    internal sealed class FileRandomAccessStream : IRandomAccessStream, IOutputStream
    {
        internal readonly Stream Stream;

        internal FileRandomAccessStream(Stream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// The output stream returned is this same object, so disposing it closes the file; on the
        /// platform, GetOutputStreamAt gives a separate stream.
        /// </summary>
        public IOutputStream GetOutputStreamAt(ulong position)
        {
            Stream.Position = (long)position;
            return this;
        }

        public async Task<bool> FlushAsync()
        {
            await Stream.FlushAsync();
            return true;
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    public sealed class DataWriter : IDisposable
    {
        private IOutputStream _stream;
        private readonly MemoryStream _buffer = new MemoryStream();

        public DataWriter(IOutputStream outputStream)
        {
            _stream = outputStream;
        }

        public uint WriteString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            _buffer.Write(bytes, 0, bytes.Length);
            return (uint)bytes.Length;
        }

        public async Task<uint> StoreAsync()
        {
            uint stored = (uint)_buffer.Length;
            _buffer.Position = 0;
            // This works only with the output streams this stub makes, because it casts to
            // FileRandomAccessStream, while the platform's DataWriter writes to any IOutputStream.
            await _buffer.CopyToAsync(((FileRandomAccessStream)_stream).Stream);
            _buffer.SetLength(0);
            return stored;
        }

        public IOutputStream DetachStream()
        {
            IOutputStream stream = _stream;
            _stream = null;
            return stream;
        }

        public void Dispose()
        {
            if (_stream != null)
                _stream.Dispose();
        }
    }
}
