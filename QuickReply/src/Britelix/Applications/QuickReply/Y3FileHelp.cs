/*
 * Downloads a URL to a file by copying the response body through a 1024-byte buffer. DownloadFile
 * does the whole transfer on the calling thread. DownloadHttpFile waits for the response on the
 * calling thread, then copies the body on a thread-pool thread and returns before the file is
 * complete. Both create or overwrite the target file.
 */
using System.IO;
using System.Net;
using System.Threading;

namespace Britelix.Applications.QuickReply
{
    public class Y3FileHelp
    {
       
        private  void DownloadHttpFile(string http_url, string save_url)
        {
          
            WebResponse myrp = null;

            WebRequest myrq = WebRequest.Create(http_url);

            // Blocks until the response headers arrive; a failed request surfaces here as an
            // exception thrown to the caller.
            myrp = myrq.GetResponse();

            if (myrp == null)
                return;

            // Nothing is returned to wait on, so the caller cannot tell when the file is finished
            // or whether the copy failed.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                using Stream st = myrp.GetResponseStream();

                using Stream so = new FileStream(save_url, FileMode.Create);

                byte[] by = new byte[1024];

                long totalDownloadedByte = 0;

                int osize = st.Read(by, 0, by.Length);

                while (osize > 0)
                {
                    so.Write(by, 0, osize);

                    totalDownloadedByte += osize;

                    osize = st.Read(by, 0, by.Length);
                }

                st.Close();

                so.Close();

            }, null);

        }
        public static void DownloadFile(string http_url, string save_url)
        {
            WebResponse myrp = null;

            WebRequest myrq = WebRequest.Create(http_url); 

            myrp = myrq.GetResponse();

            if (myrp == null)    return;

            using Stream st = myrp.GetResponseStream();

            using Stream so = new FileStream(save_url, FileMode.Create);

            byte[] by = new byte[1024];

            long totalDownloadedByte = 0;

            int osize = st.Read(by, 0, by.Length);

            // Read returns 0 only at the end of the stream, which ends the loop.
            while (osize > 0)
            {
                so.Write(by, 0, osize);

                totalDownloadedByte += osize;

                osize = st.Read(by, 0, by.Length);
            }

            st.Close();

            so.Close();
        }
    }
}
