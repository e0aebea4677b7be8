using System;

namespace LorlaDor
{
    //helper for common file operations

    using System.IO;
    using System.Text.RegularExpressions;

    public class JIO
    {


        //does file attribute "read only" has been unset
        //https://stackoverflow.com/questions/1701457/directory-delete-doesnt-work-access-denied-error-but-under-windows-explorer-it
        public static void RemoveReadOnly(String path)
        {
            if (Directory.Exists(path))
            {
                // Directory
                DirectoryInfo info = new DirectoryInfo(path);
                // Normal clears read-only together with every other attribute, such as hidden or
                // system.
                info.Attributes = FileAttributes.Normal;
                foreach (FileSystemInfo fsi in info.GetFileSystemInfos())
                {
                    RemoveReadOnly(fsi.FullName);
                }
            }

            // A path that exists as neither a file nor a directory is left alone.
            if (File.Exists(path))
            {
                // File
                FileInfo info = new FileInfo(path);
                info.Attributes = FileAttributes.Normal;
            }
        }

        //delete directory and what is inside it
        public static void DeleteFolderWithContent(string path)
        {
            // Delete files and dirs read-only attribute
            RemoveReadOnly(path);

            // Read-only is cleared first because a recursive Delete fails on read-only entries.
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (directoryInfo.Exists)
            {
                // Any failure is swallowed, so the folder may be left partly deleted.
                try
                {
                    directoryInfo.Delete(true);
                }
                catch (Exception) { }
            }
        }

        //remove files in some folder and in subfolders where their name matches regex pattern
        public static void SearchAndDeleteFiles(string directoryPath, string regexFilter)
        {
            
            DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
            if (directoryInfo.Exists)
            {
                FileInfo[] fis = directoryInfo.GetFiles();
                foreach (FileInfo fileInfo in fis)
                {
                    // IsMatch is not anchored, so the pattern "log" matches both "log.txt" and
                    // "catalog.dat". Only file names are tested, never directory names.
                    if (Regex.IsMatch(fileInfo.Name, regexFilter))
                    {
                        // Reset attributes, including read-only.
                        fileInfo.Attributes = FileAttributes.Normal;

                        // Delete errors are not caught here and stop the walk partway through.
                        fileInfo.Delete();
                    }
                }

                DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();
                foreach (var subDirectory in subDirectories)
                {
                    SearchAndDeleteFiles(subDirectory.FullName, regexFilter);
                }
            }
        }
    }
}
