/*
 * Packages user feedback, and optionally the Logs and Repository data folders, into a zip and
 * uploads it to S3. The upload is named after the OS, the languages, the terminal id and the
 * feedback sentiment. The steps run in order: build the name, rebuild DiagTemp from scratch, zip
 * it into DiagTemp.zip, upload, then delete both. Both paths sit in the shared data folder, so two
 * sends on one machine would use the same files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Syvilin.Diagnostics.AWS;

namespace Syvilin.Bat.Drop.Core.Diagnostics;

public class Sender
{
    private const string Delimiter = @"_";
    private readonly string _diagnosticFolder = Path.Combine(DataHelper.DataPath, "DiagTemp");
    private readonly string _diagnosticsFile = Path.Combine(DataHelper.DataPath, "DiagTemp.zip");

    public async Task SendDiagnosticAsync(bool isFeedbackPositive, string message, string email, string telephone, bool includeDiagData)
    {
        var diagnosticName = GetDiagnosticName(isFeedbackPositive);

        // Must run before Archive, which throws if the folder is missing. The folder is always
        // created here, even when nothing is copied.
        CollectData(message, email, telephone, includeDiagData);

        Archive(_diagnosticFolder, _diagnosticsFile);

        await S3.PutAsync(_diagnosticsFile, diagnosticName).ConfigureAwait(false);

        // Reached only after a successful upload. If an earlier step throws, leftovers stay until
        // the next send's Flush and Archive remove them.
        Clear();
    }

    private void CollectData(string message, string email, string telephone, bool includeDiagData)
    {
        var folders = new List<string>();

        // When this is false the list stays empty, so the zip holds only the text files below, or
        // nothing.
        if (includeDiagData)
        {
            folders.Add("Logs");
            folders.Add("Repository");
        }

        CollectDiagnosticFiles(folders);

        // Null, empty or whitespace-only values produce no file.
        if (string.IsNullOrWhiteSpace(message) == false)
        {
            File.WriteAllText(Path.Combine(_diagnosticFolder, @"feedback.txt"), message);
        }

        if (string.IsNullOrWhiteSpace(email) == false)
        {
            File.WriteAllText(Path.Combine(_diagnosticFolder, @"email.txt"), email);
        }

        if (string.IsNullOrWhiteSpace(telephone) == false)
        {
            File.WriteAllText(Path.Combine(_diagnosticFolder, @"telephone.txt"), telephone);
        }
    }

    private static string GetDiagnosticName(bool isFeedbackPositive)
    {
        var name = new List<string>
        {
            "bat_drop",
            SystemInfoExtended.WindowsProductName.Replace(@" ", Delimiter),
            SystemInfoExtended.SystemLanguage.Replace(@" ", Delimiter),
            SystemInfoExtended.UiLanguage.Replace(@" ", Delimiter),
            SystemInfoExtended.TerminalId.ToString(),
            isFeedbackPositive.ToString()
        };


        // For example, a product name of "Windows 10 Pro", both languages "en-US" and positive
        // feedback yield "bat_drop_Windows_10_Pro_en-US_en-US_<guid>_True".
        return string.Join(Delimiter, name);
    }

    private void CollectDiagnosticFiles(IEnumerable<string> folders)
    {
        // Clears the previous run's copy so the non-overwriting CopyTo below cannot hit existing
        // files.
        Flush();

        Directory.CreateDirectory(_diagnosticFolder);

        foreach (var folder in folders)
        {
            // A missing Logs or Repository folder throws DirectoryNotFoundException, which aborts
            // the whole send before anything is uploaded.
            DirectoryCopy(Path.Combine(DataHelper.DataPath, folder), Path.Combine(_diagnosticFolder, folder), true);
        }
    }

    private void DirectoryCopy(string source, string destination, bool copySubDirs)
    {
        var di = new DirectoryInfo(source);
        if (di.Exists == false)
        {
            throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + source);
        }

        DirectoryInfo[] dis = di.GetDirectories();
        if (Directory.Exists(destination) == false)
        {
            Directory.CreateDirectory(destination);
        }

        FileInfo[] files = di.GetFiles();
        foreach (var file in files)
        {
            string tempPath = Path.Combine(destination, file.Name);
            // The overwrite flag is false, so an existing target file would throw an IOException.
            file.CopyTo(tempPath, false);
        }

        if (copySubDirs)
        {
            foreach (var subDir in dis)
            {
                string tempPath = Path.Combine(destination, subDir.Name);
                DirectoryCopy(subDir.FullName, tempPath, copySubDirs);
            }
        }
    }

    private void Flush()
    {
        if (Directory.Exists(_diagnosticFolder) == false)
        {
            return;
        }

        Directory.Delete(_diagnosticFolder, true);
    }

    private static void Archive(string directory, string outputFileName)
    {
        if (Directory.Exists(directory) == false)
        {
            throw new DirectoryNotFoundException("Folder with collected diagnostic files doesn't exist!");
        }

        // CreateFromDirectory throws if the output file already exists, so a stale zip is removed
        // first.
        if (File.Exists(outputFileName))
        {
            File.Delete(outputFileName);
        }

        // The zip lives beside DiagTemp rather than inside it, so it never includes itself.
        ZipFile.CreateFromDirectory(directory, outputFileName);
    }

    private void Clear()
    {
        if (File.Exists(_diagnosticsFile))
        {
            File.Delete(_diagnosticsFile);
        }

        Flush();
    }
}
