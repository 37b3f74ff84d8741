namespace kcontextmenu
{
    /// <summary>
    /// Builds the context menu for a selection from Command's tables: entry offset = row number,
    /// text = the row's name.
    /// </summary>
    class MenuMng
    {
        /// <summary>
        /// The table of the menu last built, read by Command.getCommandString for help text.
        /// </summary>
        public static string[][] m_lastCommands = new string[0][];

        /// <summary>
        /// Count of command ids the menu used, returned to the shell by QueryContextMenu.
        /// </summary>
        public int m_idCount = 0;

        private string[][] m_commands;

        public MenuMng(string[] paths)
        {
            m_commands = new string[0][];
            if (paths == null || paths.Length == 0)
            {
                return;
            }
            if (paths.Length > 1)
            {
                m_commands = Command.m_MultiCommand;
            }
            else if (Utils.countCloudPaths(paths) < 1)
            {
                m_commands = Command.m_localCommand;
            }
            else if (KFile.isFile(paths[0]))
            {
                m_commands = Command.m_FileCommand;
            }
            else
            {
                m_commands = Command.m_DirCommand;
            }
        }

        public void CreateMenu(HMenu hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags)
        {
            m_idCount = 0;
            for (int row = 0; row < m_commands.Length && idCmdFirst + row <= idCmdLast; row++)
            {
                Helpers.InsertMenu(hMenu, Utils.toIntPtr((int)iMenu + row), MFMENU.MF_STRING | MFMENU.MF_BYPOSITION,
                    Utils.toIntPtr((int)idCmdFirst + row), m_commands[row][1]);
                m_idCount++;
            }
            m_lastCommands = m_commands;
        }

        /// <summary>
        /// The name of the entry whose number is verb, "" when none matches.
        /// </summary>
        public string getClick(string verb)
        {
            return getName(m_commands, verb);
        }

        public static string getName(string[][] commands, string number)
        {
            foreach (string[] row in commands)
            {
                if (row[0].Equals(number))
                {
                    return row[1];
                }
            }
            return "";
        }
    }
}
