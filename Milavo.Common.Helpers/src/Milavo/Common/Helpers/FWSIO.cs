using System.IO;

namespace Milavo.Common.Helpers
{
    public class FWSIO
    {
        /// <summary>
        /// ایجاد یک دایر‌کتوری در صورت عدم وجود
        /// </summary>
        /// <param name="dirPath">مسیر و نام دایر‌کتوری</param>
        public static void DirCreate(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
        }

        /// <summary>
        /// حذف دایر‌کتوری به همراه محلویات ان
        /// </summary>
        /// <param name="dirPath">نام و مسیر پوشه</param>
        public static void DirDelete(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return;

            Directory.Delete(dirPath, true);
        }

        /// <summary>
        /// کپی کردن دایر‌کتوری به همراه محتویات آن
        /// </summary>
        /// <param name="src">مبدا</param>
        /// <param name="target">مقصد</param>
        /// <param name="overridFiles">در صورتی که فایل هایی با نام مشابه در مکان مقصد موجود باشد رونویسی شوند یا خیر</param>
        /// <param name="copySubDirs">انجام کپی زیردایر‌کتوری ها همراه</param>
        public static void DirCopy(string src, string target, bool overridFiles = true, bool copySubDirs = true)
        {
            // get the directory info of the source directory
            var dir = new DirectoryInfo(src);

            // A missing source is silently ignored and nothing is created at the target.
            if (!dir.Exists)
                return;

            // get the directories in the source directory
            DirectoryInfo[] dirs = dir.GetDirectories();

            // create the destination directory
            DirCreate(target);

            // get the file contents of the directory to copy
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                // get the path of each file
                string tempPath = Path.Combine(target, file.Name);

                // copy the file to the destination directory
                file.CopyTo(tempPath, overridFiles);
            }

            // if copySubDirs is true, copy the subdirectories using recursion
            if (!copySubDirs)
                return;

            foreach (DirectoryInfo subdir in dirs)
            {
                // create the subdirectory
                var sTmp = Path.Combine(target, subdir.Name);

                // copy the subdirectories using recursion
                DirCopy(subdir.FullName, sTmp, overridFiles);
            }
        }

        public static bool FileExist(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// حرکت دادن یک فایل از مکانی به مکان دیگر 
        /// </summary>
        /// <param name="srcFile">مکان مبدا</param>
        /// <param name="trgFile">مکان مقصد</param>
        public static void FileMove(string srcFile, string trgFile)
        {
            // No existence checks here, unlike FileCopy: a missing source or an existing target
            // throws.
            File.Move(srcFile, trgFile);
        }

        /// <summary>
        /// کپی یک فایل از مکانی به مکان دیگر
        /// </summary>
        /// <param name="srcFile">مکان مبدا</param>
        /// <param name="trgFile">مکان مقصد</param>
        public static void FileCopy(string srcFile, string trgFile)
        {
            // Returns without copying when the source is missing or the target already exists, so
            // an existing target is never overwritten.
            if (!FileExist(srcFile) || FileExist(trgFile))
                return;

            File.Copy(srcFile, trgFile);
        }

        /// <summary>
        /// حذف یک فایل
        /// </summary>
        /// <param name="filePath"></param>
        public static void FileDelete(string filePath)
        {
            if (FileExist(filePath))
                File.Delete(filePath);
        }
    }
}
