/*
 * Turns a context-menu command index into a verb name and forwards the selection to a local HTTP
 * service. Execute picks one of four index-to-verb tables: the multi-select table when more than
 * one path is given, the local table for a single non-cloud item with index 0, and otherwise the
 * file or folder table. It then joins the paths, reads session fields from a fixed auth file on
 * the K: drive, and posts them with the verb appended to a loopback URL. Every failure, including
 * a reply other than true, ends in a message box.
 */
using System;
using System.Web;
using System.Windows.Forms;

using System.IO;

namespace kcontextmenu
{
    class Command
    {
        /// <summary>
        /// Each row is {index as decimal text, verb}; Execute matches the first column against
        /// command.ToString(), so indexes must stay unique within a table.
        /// </summary>
        public static string[][] m_MultiCommand ={ new string[]{"0","share"},
                                                    new string[]{"1","release"},
                                                    new string[]{"2","link"}};
        public static string[][] m_localCommand = {new string[]{"0","upload"},
                                                   new string[]{"1","share"},
                                                   new string[]{"2","link"}};
        public static string[][] m_FileCommand ={new string[]{"0","preview"},
                                                 new string[]{ "1","version"},
                                                 new string[]{ "2","share"},
                                                 new string[]{ "3","release"},
                                                 new string[]{ "4","link"},
                                                 new string[]{"5","permission"},
                                                 new string[]{"6","rss"},
                                                 new string[]{"7","workflow"}};
        public static string[][] m_DirCommand = {new string[]{"0","share"},
                                                 new string[]{"1","release"},
                                                 new string[]{"2","link"},
                                                 new string[]{"3","permission"},
                                                 new string[]{"4","rss"},
                                                 new string[]{"5","workflow"}};

        /// <summary>
        /// Passes the id as decimal text, together with MenuMng.m_lastCommands, to MenuMng.getName
        /// and returns its result unchanged.
        /// </summary>
        public static string getCommandString(uint command)
        {
            return MenuMng.getName(MenuMng.m_lastCommands, command.ToString());
        }

        public  static void Execute(int command, string[] paths, string workdir, string parameter)
        {
            //第一步：确定路径
            //多个文件同时选择
            bool isMulti = paths.Length > 1;
            // Stays empty when no row matches the index, and then the URL ends at the bare
            // shellext/ path.
            string klc="";
            if (isMulti)
            {
                for (int i = 0; i < Command.m_MultiCommand.Length; i++)
                {
                    if (m_MultiCommand[i][0].Equals(command.ToString()))
                    {
                        klc = m_MultiCommand[i][1];
                        break;
                    }
                }
            }
            else
            {
                // A single item off the cloud disk, with command 0, uses the local table; any
                // other single item uses the file or folder table.
                if (Utils.countCloudPaths(paths) < 1 && command == 0)
                {
                    for (int i = 0; i < Command.m_localCommand.Length; i++)
                    {
                        if (m_localCommand[i][0].Equals(command.ToString()))
                        {
                            klc = m_localCommand[i][1];
                            break;
                        }
                    }
                }
                else
                {
                    //文件夹还是文件？
                    bool isDir = !KFile.isFile(paths[0]);
                    // Anything that is not an existing file, including a path that no longer
                    // exists, counts as a folder. For example, index 2 gives share for a file but
                    // link for a folder.
                    string[][] tmpCommands = Command.m_FileCommand;
                    if (isDir)
                    {
                        tmpCommands = Command.m_DirCommand;
                    }

                    for (int i = 0; i < tmpCommands.Length; i++)
                    {
                        if (tmpCommands[i][0].Equals(command.ToString()))
                        {
                            klc = tmpCommands[i][1];
                            break;
                        }
                    }
                }
            }

            //当前结果
            string path = "";
            // The loop writes the stripped form back into the caller's array and joins entries
            // with #@#. For {"K:/a.txt", "D:/b"}, when only the first counts as cloud, path
            // becomes /a.txt#@#D:/b.
            for (int i = 0; i < paths.Length; i++)
            {
                // Items on the cloud disk lose their first two characters, the drive letter and
                // colon: "K:/x/1.txt" becomes "/x/1.txt".
                if (Utils.countCloudPaths(new string[]{ paths[i]}) == 1)
                {
                    //  Tx_ShellPathk:/k_netdisk/1.txt
                    //首先去掉k:
                    paths[i] = paths[i].Substring(2);
                }

                if (path.Length == 0)
                {
                    path = paths[i];
                }
                else
                {
                    path = path +"#@#"+ paths[i];
                }
            }

            //读取授权文件
            try
            {
                // A missing or unreadable file throws here and reaches the catch below, so nothing
                // is posted.
                string auth = System.IO.File.ReadAllText("K:/_zalsalio.auth.object_");
                // Splitting on CRLF only, with empty entries kept, ties each field to its line
                // position; a file with bare LF line ends yields one entry and fails the six-line
                // check.
                string[] ss = auth.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
                // Lines beyond the sixth are ignored.
                if (ss == null || ss.Length < 6)
                {
                    throw new Exception("服务器返回数据不识别,请尝试重新注册网盘");
                }
                string sessionId = ss[0];
                string userName = ss[1];
                string server =ss[2];
                string port = ss[3];
                string cookie = ss[4];
                string auth_header = ss[5];

                // Seven name/value pairs, in this order, go to Utils.doHttpPost; the first carries
                // the #@#-joined list built above.
                string[][] paramsArrays = {new string[]{ "Tx_ShellPath",path},
                                            new string[]{"ZalsalioSessionId",sessionId},
                                            new string[]{"ZalsalioUserName", userName},
                                            new string[]{"ZalsalioServerName", server},
                                            new string[]{"ZalsalioServerPort", port},
                                            new string[]{"ZalsalioAuthCookie", cookie},
                                            new string[]{"ZalsalioAuthheader", auth_header} };

                string url = "http://127.0.0.1:33305/shellext/" + klc;
                string result = Utils.doHttpPost(url, paramsArrays);
                // Only the exact reply true counts as success; any other text is shown to the user
                // as it is.
                if (!result.Equals("true"))
                {
                    MessageBox.Show(result);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

    }
}
