/*
 * Reports the running assembly's file path and its folder, and hands a path or URL to
 * Process.Start.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Web;

namespace kcontextmenu
{
    /// <summary>
    /// 与文件直接相关的工具类
    /// 【DLL的路径】
    /// 【打开某个文件路径】
    /// 
    /// </summary>
    public class KLocalTools
    {
        /// <summary>
        /// 获取DLL的地址
        /// </summary>
        /// <returns></returns>
        public static String getDLLPath()
        {
            return Assembly.GetExecutingAssembly().Location;

        }

        public static String getDLLParentPath()
        {
            return new FileInfo(getDLLPath()).Directory.FullName;
        }

        public static void openFile(String file)
        {
            // Process.Start returns null when no new process starts, and the ?. then skips
            // Dispose.
            Process.Start(file)?.Dispose();


        }
    }
}
