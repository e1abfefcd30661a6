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
            foreach (string file in new string[] { "MusicData.xml", "ESResource.resources" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(work, file));
            }
            Directory.SetCurrentDirectory(work);
            return work;
        }

        /// <summary>
        /// The server settings, one level above the working folder, with one project on this
        /// machine's port.
        /// </summary>
        public static void WriteConfig(int port)
        {
            File.WriteAllText(Path.Combine("..", "EPConfig.xml"),
                "<Projects><Project PID=\"ESTEST\" CNAME=\"测试系统\" ADDRESS=\"//127.0.0.1:" + port + "\" ENVIRONMENT=\"9\" /></Projects>");
        }
    }
}
