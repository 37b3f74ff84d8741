using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace kcontextmenu
{
    /// <summary>
    /// Small helpers shared by the menu code: cloud-disk paths, pointer conversion and the post to
    /// the local helper.
    /// </summary>
    class Utils
    {
        /// <summary>
        /// Counts the paths on the cloud disk, the drive K: in either case.
        /// </summary>
        public static int countCloudPaths(string[] paths)
        {
            int count = 0;
            foreach (string path in paths)
            {
                if (path.StartsWith("K:", StringComparison.OrdinalIgnoreCase))
                {
                    count++;
                }
            }
            return count;
        }

        public static UIntPtr toUIntPtr(uint value)
        {
            return new UIntPtr(value);
        }

        public static IntPtr toIntPtr(int value)
        {
            return new IntPtr(value);
        }

        /// <summary>
        /// Posts the {name, value} rows form-encoded and returns the answer's body.
        /// </summary>
        public static string doHttpPost(string url, string[][] rows)
        {
            NameValueCollection form = new NameValueCollection();
            foreach (string[] row in rows)
            {
                form.Add(row[0], row[1]);
            }
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(url, "POST", form));
            }
        }
    }
}
