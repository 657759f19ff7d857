// Stand-in for SharpSetup.Base, the installer framework's link to the Windows Installer session: the
// session's properties and directories, its features with their install states, the wizard's global
// variables and the event data of a step change. Only what the e-invoice wizard steps use; the values
// live in memory for the one run of the host.
using System;
using System.Collections.Generic;

namespace SharpSetup.Base
{
    public enum FeatureState
    {
        NotSelected,
        Absent,
        Local
    }

    public class Feature
    {
        public FeatureState State { get; set; }
    }

    public class ChangeStepEventArgs : EventArgs
    {
        /// <summary>A step's handler sets it false to keep the wizard where it is.</summary>
        public bool Continue { get; set; } = true;
    }

    /// <summary>Variables the wizard's steps hand each other.</summary>
    public static class Globals
    {
        public static readonly Dictionary<string, object> Variables = new Dictionary<string, object>();

        public static T GetVariable<T>(string name)
        {
            return Variables.TryGetValue(name, out var value) ? (T)value : default(T);
        }

        public static void SetVariable<T>(string name, T value)
        {
            Variables[name] = value;
        }
    }

    /// <summary>The installer session: properties (a directory's path is the property of its name, as in
    /// Windows Installer) and features by name. A property never set reads as an empty string.</summary>
    public class MsiConnection
    {
        public static MsiConnection Instance { get; } = new MsiConnection();

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public Dictionary<string, Feature> Features { get; } = new Dictionary<string, Feature>();

        public void SetProperty(string name, string value)
        {
            Properties[name] = value;
        }

        public string GetProperty(string name)
        {
            return Properties.TryGetValue(name, out var value) ? value : string.Empty;
        }

        public void SetPath(string directory, string path)
        {
            SetProperty(directory, path);
        }

        public string GetPath(string directory)
        {
            return GetProperty(directory);
        }
    }
}
