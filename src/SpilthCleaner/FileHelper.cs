/*
 * Returns every file in a folder and all its subfolders, at any depth, as FileInfo objects.
 */
using System.IO;

namespace FileUntility
{
    public class FileHelper
    {
        /// <summary>
        /// 获取文件夹下（含子文件夹）的所有文件
        /// </summary>
        public static FileInfo[] GetFiles(string dir)
        {
            return new DirectoryInfo(dir).GetFiles("*", SearchOption.AllDirectories);
        }
    }
}
