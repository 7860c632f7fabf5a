/*
 * Packs every file under a folder, recursively, into an Open Packaging Conventions package and
 * unpacks such a package back into a folder. PackageFolder turns each file's path relative to the
 * folder into a part URI and copies its bytes into a maximally compressed part. UncompressFile
 * opens the package read-only and hands each part to Decompress, which URL-decodes the part URI
 * back into a path under the target folder. PackageFolder returns false for a missing folder or a
 * refused overwrite, UncompressFile for a missing package; both return true on success and rethrow
 * other failures wrapped with the path involved.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Web;

namespace Privonex.Startup.Common
{
    /// <summary>
    /// 将指定文件夹下的文件压缩为.tri包；或将指定的.tri包解压指定文件夹下
    /// </summary>
    public class FolderCompression
    {
        /// <summary>
        /// 将指定的文件夹，压缩为.tri文件
        /// </summary>
        /// <param name="folderName">文件夹名称</param>
        /// <param name="compressedFileName">压缩文件名称</param>
        /// <param name="overrideExisting">压缩文件同名，是否覆盖</param>
        public static bool PackageFolder(string folderName, string compressedFileName, bool overrideExisting)
        {
            // Without this trim, a top-level file in C:\data\ would have directory C:\data, the
            // Replace below would find no match, and the absolute path would be used as the part
            // name.
            if (folderName.EndsWith(@"\"))
            {
                folderName = folderName.Remove(folderName.Length - 1);
            }

            bool result = false;

            if (!Directory.Exists(folderName)) return result;

            // Package.Open with FileMode.Create below truncates an existing file, so this check is
            // what keeps it when overrideExisting is false.
            if (!overrideExisting && File.Exists(compressedFileName)) return result;

            try
            {
                using (Package package = Package.Open(compressedFileName, FileMode.Create))
                {
                    foreach (string file in Directory.EnumerateFiles(folderName, "*.*", SearchOption.AllDirectories))
                    {
                        // Relative path with a leading backslash: for folder C:\data,
                        // C:\data\sub\a.txt gives \sub\a.txt and C:\data\a.txt gives \a.txt.
                        var relaPath = Path.GetDirectoryName(file).Replace(folderName, string.Empty) + @"\" + Path.GetFileName(file);
                        Uri uri = PackUriHelper.CreatePartUri(new Uri(relaPath, UriKind.Relative));
                        PackagePart part = package.CreatePart(uri, "", CompressionOption.Maximum);
                        using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                        {
                            fileStream.CopyTo(part.GetStream());
                        }
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so a false result only
                // ever means a missing folder or a refused overwrite.
                throw new Exception("打包文件路径：" + folderName, ex);
            }

            return result;
        }

        /// <summary>
        /// 将指定的.tri文件解压到指定的文件夹路径中
        /// </summary>
        /// <param name="folderName">文件夹路径</param>
        /// <param name="compressedFileName">压缩文件名称</param>
        /// <param name="overrideExisting">解压时，是否重写现有文件</param>
        public static bool UncompressFile(string folderName, string compressedFileName, bool overrideExisting = true)
        {
            bool result = false;

            try
            {
                //判断要解压的文件是否存在？
                if (!File.Exists(compressedFileName))
                {
                    return result;
                }
                //判断要解压的文件路径是否存在？
                DirectoryInfo directAin = new DirectoryInfo(folderName);
                if (!directAin.Exists)
                {
                    directAin.Create();
                }

                using (Package package = Package.Open(compressedFileName, FileMode.Open, FileAccess.Read))
                {
                    foreach (PackagePart partItem in package.GetParts())
                    {
                        Decompress(partItem, folderName, overrideExisting);
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                // A failure in any single part ends the whole extraction and is rethrown with the
                // package name.
                throw new Exception("要解压的文件" + compressedFileName, ex);
            }

            return result;
        }

        private static void Decompress(PackagePart item, string folderName, bool overrideExisting)
        {
            // UrlDecode restores percent-encoded characters such as spaces; the part URI starts
            // with a slash, so C:\out plus /sub/a.txt gives C:\out/sub/a.txt, a form Windows path
            // APIs accept.
            string fileName = folderName + HttpUtility.UrlDecode(item.Uri.ToString()).Replace('\\', '/');

            string basePath = Path.GetFullPath(folderName);
            // The trailing separator stops a sibling folder such as C:\out2 from passing the
            // prefix test for C:\out.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // Parts whose decoded name resolves outside the target folder, for example through ..
            // segments, are skipped without error.
            if (!Path.GetFullPath(fileName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            }

            // This check comes after the directory is created, so a skipped file can still leave
            // its directory behind.
            if (!overrideExisting && File.Exists(fileName)) return;

            using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
            {
                item.GetStream().CopyTo(fileStream);
            }
        }
    }
}
