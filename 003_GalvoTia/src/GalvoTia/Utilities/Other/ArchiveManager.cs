/*
 * Writes zip archives with SharpZipLib, reached through one shared instance created on first use.
 * CompressFiles creates the output file, sets the compression level, then copies each source file
 * into its own entry.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace GalvoTia.Utilities.Other
{
    /// <summary>
    /// Writes zip archives.
    /// </summary>
    public class ArchiveManager
    {
        private static ArchiveManager instance;

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private ArchiveManager()
        {
        }

        public static ArchiveManager Instance
        {
            get
            {
                if (instance==null)
                {
                    lock (typeof (ArchiveManager))
                    {
                        // Tested again inside the lock because another thread may have created the
                        // instance while this one waited.
                        if (instance==null)
                        {
                            instance = new ArchiveManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Writes zipPath holding each of files under the entry name at the same index, compressed
        /// at level 0 (stored) to 9 (smallest).
        /// </summary>
        public void CompressFiles(string[] files, string[] entryNames, string zipPath, int level)
        {
            // File.Create overwrites an existing zipPath. Disposing the zip stream finishes the
            // archive and closes the file.
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipPath)))
            {
                zipStream.SetLevel(level);
                // entryNames must be at least as long as files, or indexing it throws.
                for (int i = 0; i < files.Length; i++)
                {
                    // CleanName makes the name a zip entry path, for example by turning
                    // backslashes into forward slashes.
                    zipStream.PutNextEntry(new ZipEntry(ZipEntry.CleanName(entryNames[i])));
                    using (FileStream fileStream = File.OpenRead(files[i]))
                    {
                        fileStream.CopyTo(zipStream);
                    }
                }
            }
        }
    }
}
