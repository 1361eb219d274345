/*
 * Wraps DotNetZip to hash, extract and create zip archives. GetMD5HashFromFile returns a file's
 * digest as lowercase hex, and Decompression extracts a whole archive. The two CompressionFile
 * overloads build an archive either from one file or directory, or from several directories laid
 * out relative to a common root, optionally skipping files by extension through the recursive
 * AddDirectory helper. Every archive uses UTF-8 entry names and is written once, at the end, by
 * Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ionic.Zip;

namespace Britelix.Applications.QuickReply;

/// <summary>
/// 写压缩解压cs
/// </summary>
public class ZipHelp
{
    /// <summary>
    /// 获取文件的MD5值
    /// </summary>
    /// <param name="fileName">文件绝对路径</param>
    /// <returns>MD5值</returns>
    public string GetMD5HashFromFile(string fileName)
    {
        try
        {
            using FileStream file = new FileStream(fileName, FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // x2 gives two lowercase hex digits per byte, so the 16-byte digest becomes a
                // 32-character string.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing file, is rethrown as a plain Exception that carries
            // only the original message.
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }

    //写看知识专用包解压

    public static void Decompression(string zipFiles, string extractFolder, string Password = "")
    {
        ReadOptions readOptions = new ReadOptions { StatusMessageWriter = System.Console.Out };

        using (var zip = Ionic.Zip.ZipFile.Read(zipFiles, readOptions))
        {
            // The password applies to the entries extracted below, and existing files in
            // extractFolder are overwritten without prompting.
            zip.Password = Password;
            zip.ExtractAll(extractFolder, ExtractExistingFileAction.OverwriteSilently);
        }
    }

    /// <summary>
    /// 将文件压缩到指定位置
    /// </summary>
    /// <param name="zipPath">压缩文件名的绝对路径</param>
    /// <param name="filePath">要压缩的文件绝对路径</param>
    /// <param name="password">默认不加密</param>
    /// <param name="filterExtenList">需要过滤的扩展名列表</param>
    public static void CompressionFile(string zipPath, string filePath, string password = "", List<string> filterExtenList = null)
    {
        try
        {
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                // The password is set before any entries are added because DotNetZip applies it
                // only to entries added afterwards; a blank or whitespace password means no
                // encryption.
                if (!string.IsNullOrWhiteSpace(password))
                {
                    zip.Password = password;
                }
                //如果是目录
                if (Directory.Exists(filePath))
                {
                    // Without a filter, the library adds the whole tree with its top-level entries
                    // at the archive root; with a filter, AddDirectory is rooted at the same
                    // folder, so the layout is the same.
                    if (filterExtenList == null)
                    {
                        zip.AddDirectory(filePath);
                    }
                    else
                    {
                        AddDirectory(zip, filePath, filePath, filterExtenList);
                    }
                }
                else if (File.Exists(filePath))
                {
                    // A single file goes to the archive root. If filePath is neither a file nor a
                    // directory, an empty archive is still saved.
                    zip.AddFile(filePath, "");
                }
                zip.Save(zipPath);
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    
    /// <summary>
    /// 压缩文件(支持选择多个文件夹)
    /// </summary>
    /// <param name="zipPath">压缩文件名的绝对路径</param>
    /// <param name="rootPath">文件目录的根目录</param>
    /// <param name="folderPath">相对于根目录下目录列表</param>
    /// <param name="password">默认不加密</param>
    /// <param name="filterExtenList">需要过滤的扩展名列表</param>
    public static void CompressionFile(string zipPath, string rootPath, List<string> folderPath, string password = "", List<string> filterExtenList = null)
    {
        try
        {
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                if (!string.IsNullOrWhiteSpace(password))
                {
                    zip.Password = password;
                }
                // Items that are not existing directories are skipped silently. Each remaining
                // item is stored at its path relative to rootPath: for example, rootPath C:\data
                // and item C:\data\a\b put x.txt under a\b.
                foreach (var item in folderPath)
                {
                    //如果是目录
                    if (Directory.Exists(item))
                    {
                        AddDirectory(zip, item, rootPath, filterExtenList);
                    }
                }
                zip.Save(zipPath);
            }
        }
        catch (Exception ex)
        {
            throw ex;
        }

    }

    #region 辅助方法

    /// <summary>
    /// 在指定的目录下,按照指定的过滤器，将所有文件压入ZIP
    /// </summary>
    /// <param name="zip">ZIP包</param>
    /// <param name="dirPath">目录</param>
    /// <param name="rootPath">根目录</param>
    /// <param name="filterExtenList">文件扩展名过滤器</param>
    private static void AddDirectory(ZipFile zip, string dirPath, string rootPath, List<string> filterExtenList)
    {
        // Adds each file using the directory's path relative to rootPath as its folder inside the
        // archive, then walks the subdirectories recursively.
        var files = Directory.GetFiles(dirPath);

        for (int index = 0; index < files.Length; index++)
        {
            //需要过滤文件
            if (filterExtenList == null || (filterExtenList != null && !filterExtenList.Any(x => Path.GetExtension(files[index]).Equals(x, StringComparison.OrdinalIgnoreCase))))
            {
                // A file is skipped when its extension, dot included, equals any filter entry
                // regardless of case, so a filter of .log drops both a.log and b.LOG. A null
                // filter keeps every file.
                zip.AddFile(files[index], Path.GetRelativePath(rootPath, dirPath));
            }
        }

        //找到子目录
        var dirs = Directory.GetDirectories(dirPath);

        //遍历子目录，加入ZIP文件
        for (int i = 0; i < dirs.Length; i++)
        {
            //递归压入子目录
            AddDirectory(zip, dirs[i], rootPath, filterExtenList);
        }
    }
    #endregion

}
