// Stand-in for Windows' package manager (WinRT Windows.Management.Deployment.PackageManager, which installs
// MSIX packages on a Windows host and is absent here). AddPackageAsync installs nothing: it appends the package
// it was asked to add and the options to packagemanager.log in the folder named by SYVILIN_STANDINS_DIR
// (default: <temp>/syvilin-standins). A package file that does not exist fails the operation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Windows.Management.Deployment
{
    [Flags]
    public enum DeploymentOptions
    {
        ForceApplicationShutdown = 1
    }

    public class PackageManager
    {
        public Task AddPackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions)
        {
            var package = packageUri.IsFile ? packageUri.LocalPath : packageUri.ToString();
            if (packageUri.IsFile && !File.Exists(package))
            {
                return Task.FromException(new FileNotFoundException("Package not found.", package));
            }

            var folder = Environment.GetEnvironmentVariable("SYVILIN_STANDINS_DIR") ?? Path.Combine(Path.GetTempPath(), "syvilin-standins");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "packagemanager.log"), $"{DateTime.Now:s} AddPackage {package} {deploymentOptions}\n");
            return Task.CompletedTask;
        }
    }
}
