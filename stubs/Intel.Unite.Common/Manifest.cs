// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the manifest by
// which the hub installs a module, with only the members that AldeLor uses.
using System;
using System.Collections.ObjectModel;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Module.Common;

namespace Intel.Unite.Common.Manifest
{
    /// <summary>
    /// Who owns a module.
    /// </summary>
    public enum UniteModuleOwner
    {
        Customer
    }

    /// <summary>
    /// A text shown to users.
    /// </summary>
    public class MultiLanguageString
    {
        public MultiLanguageString(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>
    /// A file that the module installs.
    /// </summary>
    public class ManifestFile
    {
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
    }

    /// <summary>
    /// The module's files for each operating system.
    /// </summary>
    public class ManifestOsSet
    {
        public Collection<ManifestFile> Windows { get; set; }
    }

    /// <summary>
    /// An installer that the module runs.
    /// </summary>
    public class ManifestInstaller
    {
    }

    /// <summary>
    /// What the hub needs to install and load a module.
    /// </summary>
    public class ModuleManifest
    {
        public UniteModuleOwner Owner { get; set; }
        public MultiLanguageString Description { get; set; }
        public ModuleType ModuleType { get; set; }
        public string EntryPoint { get; set; }
        public ManifestOsSet Files { get; set; }
        public Collection<ManifestInstaller> Installers { get; set; }
        public Version MinimumUniteVersion { get; set; }
        public Guid ModuleId { get; set; }
        public Version ModuleVersion { get; set; }
        public MultiLanguageString Name { get; set; }
        public Collection<ConfigurationSetting> Settings { get; set; }
    }
}
