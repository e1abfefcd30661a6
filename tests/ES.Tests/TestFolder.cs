using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ES.Tests
{
    /// <summary>
    /// A fresh working folder laid out as the program's: the shipped data files copied in, and the
    /// process's current directory pointed at it, because the program reads and writes its files
    /// relative to that directory.
    /// </summary>
    public static class TestFolder
    {
        public static string Enter()
        {
            string root = Path.Combine(Path.GetTempPath(), "es-tests-" + Guid.NewGuid().ToString("N"));
            string work = Path.Combine(root, "bin");
            Directory.CreateDirectory(work);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MusicData.xml"), Path.Combine(work, "MusicData.xml"));
            Directory.SetCurrentDirectory(work);
            return work;
        }
    }
}
