/*
 * Declares downloading a file with progress reported as a double, and installing an APK by path.
 */
using System;
using System.Threading.Tasks;

namespace Prinozo.POS.Salon.Services
{
    public interface IDownloadService
    {
        Task DownloadFileAsync(string url, string destinationPath, IProgress<double> progress);
        Task InstallApkAsync(string apkPath);
    }
}
