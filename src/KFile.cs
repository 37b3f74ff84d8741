/*
 * Wraps System.IO calls for files and folders in static helpers that check preconditions first and
 * then test the file system again to report success. isFile and isDir are the base checks and turn
 * any exception into false. The create, move, rename, copy and delete helpers throw a plain
 * Exception when the source is missing or the target already exists. The other helpers open
 * streams, read size, modification time and MD5, and read or write whole files as UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;


namespace kcontextmenu
{
    public class KFile
    {
        /// <summary>
        /// True for an existing file or an existing folder.
        /// </summary>
        public static bool exists(String path)
        {
            return isFile(path) || isDir(path);
        }

        public static bool isFile(String path)
        {
            try
            {

                // A bad path or denied access yields false through the catch, never an exception.
                return System.IO.File.Exists(path);
            }
            catch (Exception)
            {

                return false;
            }

        }
        public static bool isDir(String path)
        {
            try
            {

                return System.IO.Directory.Exists(path);

            }
            catch (Exception)
            {

                return false;
            }

        }

        /**
		 * 创建目录
		 * @param path
		 * @return
		 */
        public static bool createDirs(String path)
        {
            if (isDir(path))
            {
                throw new Exception("目录已存在：" + path);
            }
            // CreateDirectory also creates any missing parent folders; the return checks again
            // that the folder now exists.
            System.IO.Directory.CreateDirectory(path);
            return isDir(path);
        }

        /**
         * 删除一个目录
         * @param path
         * @throws Exception
         */
        public static bool deleteDir(String path)
        {
            if (false == isDir(path))
            {
                throw new Exception("目录不存在：" + path.ToString());
            }
            // Removes only an empty folder; a folder with contents makes Directory.Delete throw an
            // IOException.
            System.IO.Directory.Delete(path);
            return isDir(path) == false;
        }


        /**
         * 移动目录
         * @param path
         * @throws Exception
         */
        public static bool moveDir(String path, String newpath)
        {
            if (isDir(path) == false)
            {
                throw new Exception("目录不存在：" + path);
            }
            if (isDir(newpath))
            {
                throw new Exception("目录已存在：" + newpath);
            }

            System.IO.Directory.Move(path, newpath);
            // True only when the source has gone and the target exists.
            return isDir(path) == false && isDir(newpath) == true;
        }

        //目录重命名
        public static bool renameDir(String path, String name)
        {
            if (false == isDir(path))
            {
                throw new Exception("目录不存在：" + path);
            }
            // The new name is joined to the parent's full path with a forward slash, so C:\a\b
            // renamed to c becomes C:\a/c. Directory.Move throws if that path already exists.
            String newpath = System.IO.Directory.GetParent(path).FullName + "/" + name;
            System.IO.Directory.Move(path, newpath);
            return isDir(newpath);
        }

        /**
         * 获取文件的输入流
         * @param path
         * @return
         * @throws Exception
         */
        public static Stream getFileInputStream(String path)
        {
            return System.IO.File.OpenRead(path);
        }

        /**
         * 获取文件的输出流
         * @param path
         * @return
         * @throws Exception
         */
        public static Stream getFileOutputStream(String path)
        {
            // OpenWrite does not truncate, so writing fewer bytes than an existing file holds
            // leaves its old tail in place; the caller owns the stream and must close it.
            return System.IO.File.OpenWrite(path);
        }

        /**
         * 创建新文件
         * @param path
         * @param stream
         * @throws Exception
         */
        public static bool createFile(String path, Stream stream)
        {
            // Refuses any existing file or folder at path, then copies the input in 1 MiB chunks
            // until Read returns 0. The input stream is left open for the caller, while the file
            // stream is closed even on error.
            if (exists(path) == true)
            {
                throw new Exception("路径存在：" + path);
            }

            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(path, FileMode.Create);

                int len = 0;
                byte[] buffer = new byte[1024 * 1024];

                while ((len = stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    fileStream.Write(buffer, 0, len);
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return isFile(path);
        }

        /**
         * 复制文件
         * @param path
         * @param destpath
         * @throws Exception
         */
        public static bool copyFile(String path, String destpath)
        {

            // Only an existing destination file is rejected up front; File.Copy without an
            // overwrite flag would refuse it as well.
            if (isFile(destpath))
            {
                throw new Exception("目标文件已存在");
            }
            File.Copy(path, destpath);
            return isFile(destpath);
        }

        /**
         * 移动文件
         * @param path
         * @param destpath
         * @throws Exception
         */
        public static bool moveFile(String path, String destpath)
        {
            if (isFile(destpath))
            {
                throw new Exception("目标文件已存在");
            }
            File.Move(path, destpath);
            // If the destination is still not a file after the move, a copy from the source is
            // tried as a second attempt.
            if (!isFile(destpath))
            {
                copyFile(path, destpath);
            }

            return isFile(destpath);
        }


        /**
		 * 删除文件
		 * @param path
		 * @throws Exception
		 */
        public static bool deleteFile(String path)
        {
            if (!isFile(path))
            {
                throw new Exception("文件不存在");
            }
            File.Delete(path);
            return false == isFile(path);
        }

        /**
         * 文件重命名
         * @param path
         * @param name
         * @return
         */
        public static bool renameFile(String path, String name)
        {

            if (!isFile(path))
            {
                throw new Exception("文件不存在：" + path);
            }

            // Same slash joining as renameDir; an existing target file makes this throw before
            // anything moves.
            String newpath = System.IO.Directory.GetParent(path).FullName + "/" + name;
            if (isFile(newpath))
            {
                throw new Exception("目标名称已存在：" + path);
            }

            File.Move(path, newpath);
            return isFile(newpath);
        }

        /**
         * 获取文件大小
         * 返回-1表示文件不存在
         * @param path
         * @return
         */
        public static Int64 getFileSize(String path)
        {
            // -1 marks a missing file, since real sizes are never negative.
            if (!isFile(path))
            {
                return -1;
            }
            return (new FileInfo(path)).Length;
        }

        /**
         * 获取文件最后修改时间(UTC文件时间)
         * 返回-1表示文件不存在
         * @param path
         * @return
         */
        public static Int64 getModifyTime(String path)
        {
            if (!isFile(path))
            {
                return -1;
            }
            // LastWriteTime is converted to a Windows file time in UTC, a count of 100-nanosecond
            // intervals.
            return (new FileInfo(path)).LastWriteTime.ToFileTimeUtc();
        }

        public static String getMD5(String path)
        {
            try
            {
                // Any failure to open or hash the file returns an empty string instead of
                // throwing.
                FileStream fs = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(fs);
                fs.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so 0x0A gives 0a and the whole
                    // MD5 is 32 characters.
                    sb.Append(retVal[i].ToString("x2"));
                }

                return sb.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /**
         * 读取文件的内容
         * @param path
         * @return
         * @throws Exception
         */
        public static String readContentUTF8(String path)
        {
            StreamReader sr=null;
            System.Exception ex = null;
            String text = "";
            try
            {

                 sr = new StreamReader(path, System.Text.Encoding.UTF8);
                text = sr.ReadToEnd();
            }
            catch (Exception err)
            {
                // The error is held until the reader is closed in finally, then thrown again.
                ex = err;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            if (ex != null)
            {
                throw ex;
            }
            return text;
        }

        /**
         * 向文件中写入一个文本
         * @param path
         * @param text
         * @throws Exception
         */
        public static void writeContentUTF8(String path, String text)
        {
            FileStream fileStream = null;
            try
            {
                // FileMode.Create replaces any existing content; Encoding.UTF8.GetBytes adds no
                // byte-order mark, so the file holds only the text's bytes.
                fileStream = new FileStream(path, FileMode.Create);
                byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(text);
                fileStream.Write(utf8, 0, utf8.Length);
                fileStream.Flush();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
    }
}
