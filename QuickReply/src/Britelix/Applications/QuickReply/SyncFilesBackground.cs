/*
 * Runs a background loop that takes queued file-sync jobs from a shared concurrent queue and
 * passes each to LocalFileManage.SyncFileToLoacl. Producers enqueue SyncTaskDto items into
 * TaskList. Run, once started, dequeues at most one job per pass and waits 10 seconds between
 * passes, logging and swallowing any failure so the loop keeps going.
 */
using Britelix.Applications.QuickReply.FileManage;
using Serilog;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Britelix.Applications.QuickReply
{
    public class SyncFilesBackground
    {
        public async static void Run()
        {

            // The flag makes later calls return at once, so repeated calls don't start a second
            // loop.
            if (isLoad == false)
            {
                isLoad = true;
                while (true)
                {
                    try
                    {
                        if (TaskList.TryDequeue(out SyncTaskDto syncTaskDto))
                        {
                            // Null entries are skipped. Jobs run one at a time inside the loop, so
                            // three queued jobs start about 0, 10 and 20 seconds apart, plus each
                            // job's own run time.
                            if (syncTaskDto != null)
                                LocalFileManage.SyncFileToLoacl(syncTaskDto.Files, syncTaskDto.FolderId, syncTaskDto.MerchantId);
                        }

                    }
                    catch (System.Exception e)
                    {
                        Log.Error(e, "文件同步失败");
                    }
                    await Task.Delay(10000);
                }
            }

        }
        public static ConcurrentQueue<SyncTaskDto> TaskList = new ConcurrentQueue<SyncTaskDto>();

        private static bool isLoad = false;
    }
    public class SyncTaskDto
    {
        public List<string> Files { get; set; }
        public string FolderId { get; set; }
        public string MerchantId { get; set; }

    }

}
