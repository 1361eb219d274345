/*
 * Request bodies listing the names of files or folders to delete.
 */
using System.Collections.Generic;

namespace Britelix.Applications.QuickReply.Models
{
    public class DeleteFileDto
    {
        //文件名集合
        public List<string> Files { get; set; }
    }

    public class DeleteFolderDto
    {
        //文件夹名集合
        public List<string> Folders { get; set; }
    }
}
