/*
 * Runs as the setup's custom install step: it unpacks the bundled Python and R zip archives into
 * the chosen install folder, deletes the archives and starts the MelvoVio Windows service. Install
 * saves the folder paths in the state dictionary so Uninstall can read them back later and remove
 * the runtime folders along with log and temp files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.IO.Compression;
using System.ServiceProcess;

namespace GalroRo
{
  [RunInstaller(true)]
  public class Installer : System.Configuration.Install.Installer
  {
    private IContainer components;

    public Installer()
    {
      InitializeComponent();
    }

    public override void Install(IDictionary stateSaver)
    {
      base.Install(stateSaver);

      // A trailing backslash is trimmed so the stored path has none, for example "C:\App\" becomes
      // "C:\App"; if the parameter is missing this throws a NullReferenceException.
      string TargetDir = this.Context.Parameters["DP_TargetDir"].TrimEnd('\\');

      string PythonZip = Path.Combine(TargetDir, "Python64.zip");
      string PythonDir = Path.Combine(TargetDir, "Python64");

      string RZip = Path.Combine(TargetDir, "R64.zip");
      string RDir = Path.Combine(TargetDir, "R64");

      // These keys must match the ones Uninstall reads.
      stateSaver.Add("TargetDir", TargetDir);
      stateSaver.Add("PythonDir", PythonDir);
      stateSaver.Add("RDir", RDir);

      // ExtractToDirectory throws if an extracted file already exists, so this fails the install
      // when older files are still there.
      using (ZipArchive archivePython = ZipFile.Open(PythonZip, ZipArchiveMode.Read))
        archivePython.ExtractToDirectory(TargetDir);

      try
      {
        // If the delete fails, the archive is simply left on disk.
        File.Delete(PythonZip);
      }
      catch (Exception)
      {
      }      

      using (ZipArchive archiveR = ZipFile.Open(RZip, ZipArchiveMode.Read))
        archiveR.ExtractToDirectory(TargetDir);

      try
      {
        File.Delete(RZip);
      }
      catch (Exception)
      {
      }      

      // The service must already be registered; Start throws if it is missing or already running,
      // which fails the install after extraction.
      ServiceController sc = new ServiceController("MelvoVio");
      sc.Start();
    }

    public override void Uninstall(IDictionary savedState)
    {
      base.Uninstall(savedState);
      // A failure in one cleanup step is ignored so the remaining steps still run.
      try
      {
        string TargetDir = savedState["TargetDir"].ToString();
        string PythonDir = savedState["PythonDir"].ToString();
        string RDir = savedState["RDir"].ToString();

        try
        {
          Directory.Delete(PythonDir, true);
        }
        catch (Exception)
        {
        }
        try
        {
          Directory.Delete(RDir, true);
        }
        catch (Exception)
        {
        }

        // AllDirectories also matches log files inside subfolders.
        foreach (var file in Directory.EnumerateFiles(TargetDir, "log*.txt", SearchOption.AllDirectories))
        {
          try
          {
            File.Delete(file);
          }
          catch (Exception)
          {
          }
        }

        foreach (var file in Directory.EnumerateFiles(TargetDir, "*.tmp", SearchOption.AllDirectories))
        {
          try
          {
            File.Delete(file);
          }
          catch (Exception)
          {
          }
        }
      }
      catch (Exception)
      {
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
    }
  }
}
