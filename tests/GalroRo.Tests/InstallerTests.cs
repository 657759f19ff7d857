using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace GalroRo.Tests
{
    public class InstallerTests : IDisposable
    {
        private readonly string _targetDir = Path.Combine(Path.GetTempPath(), "galroro_" + Guid.NewGuid().ToString("N"));

        public InstallerTests()
        {
            Directory.CreateDirectory(_targetDir);
            MakeZip("Python64.zip", "Python64/python.exe");
            MakeZip("R64.zip", "R64/bin/R.exe");
        }

        public void Dispose()
        {
            if (Directory.Exists(_targetDir))
                Directory.Delete(_targetDir, true);
        }

        private void MakeZip(string zipName, string entryName)
        {
            using (var zip = ZipFile.Open(Path.Combine(_targetDir, zipName), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry(entryName).Open()))
                writer.Write(entryName);
        }

        private Installer NewInstaller()
        {
            var installer = new Installer();
            installer.Context = new InstallContext();
            installer.Context.Parameters["DP_TargetDir"] = _targetDir + "\\";
            return installer;
        }

        [Fact]
        public void Install_ExtractsBothArchivesDeletesThemAndFailsOnlyAtTheServiceStart()
        {
            var state = new Hashtable();

            // There is no service manager here, so the last step, starting MelvoVio, throws.
            Assert.ThrowsAny<Exception>(() => NewInstaller().Install(state));

            Assert.True(File.Exists(Path.Combine(_targetDir, "Python64", "python.exe")));
            Assert.True(File.Exists(Path.Combine(_targetDir, "R64", "bin", "R.exe")));
            Assert.False(File.Exists(Path.Combine(_targetDir, "Python64.zip")));
            Assert.False(File.Exists(Path.Combine(_targetDir, "R64.zip")));
            Assert.Equal(_targetDir, state["TargetDir"]);
            Assert.Equal(Path.Combine(_targetDir, "Python64"), state["PythonDir"]);
        }

        [Fact]
        public void Install_StopsWhenAnExtractedFileAlreadyExists()
        {
            Directory.CreateDirectory(Path.Combine(_targetDir, "Python64"));
            File.WriteAllText(Path.Combine(_targetDir, "Python64", "python.exe"), "old");

            Assert.Throws<IOException>(() => NewInstaller().Install(new Hashtable()));

            Assert.True(File.Exists(Path.Combine(_targetDir, "R64.zip")));
        }

        [Fact]
        public void Uninstall_RemovesTheFoldersLogsAndTempFiles()
        {
            var state = new Hashtable();
            Assert.ThrowsAny<Exception>(() => NewInstaller().Install(state));
            Directory.CreateDirectory(Path.Combine(_targetDir, "sub"));
            File.WriteAllText(Path.Combine(_targetDir, "log1.txt"), "x");
            File.WriteAllText(Path.Combine(_targetDir, "sub", "log2.txt"), "x");
            File.WriteAllText(Path.Combine(_targetDir, "sub", "a.tmp"), "x");
            File.WriteAllText(Path.Combine(_targetDir, "keep.txt"), "x");

            NewInstaller().Uninstall(state);

            Assert.False(Directory.Exists(Path.Combine(_targetDir, "Python64")));
            Assert.False(Directory.Exists(Path.Combine(_targetDir, "R64")));
            Assert.Empty(Directory.GetFiles(_targetDir, "log*.txt", SearchOption.AllDirectories));
            Assert.Empty(Directory.GetFiles(_targetDir, "*.tmp", SearchOption.AllDirectories));
            Assert.True(File.Exists(Path.Combine(_targetDir, "keep.txt")));
        }

        [Fact]
        public void Uninstall_WithThePythonFolderAlreadyGone_StillRemovesTheRest()
        {
            var state = new Hashtable();
            Assert.ThrowsAny<Exception>(() => NewInstaller().Install(state));
            Directory.Delete(Path.Combine(_targetDir, "Python64"), true);
            File.WriteAllText(Path.Combine(_targetDir, "log1.txt"), "x");

            NewInstaller().Uninstall(state);

            Assert.False(Directory.Exists(Path.Combine(_targetDir, "R64")));
            Assert.Empty(Directory.GetFiles(_targetDir, "log*.txt", SearchOption.AllDirectories));
        }
    }
}
