/*
 * Shapes of a nested response envelope: ApiFileResult wraps a numeric code and message around one
 * FileContentDto. That holds a merchant id, a category list, a category path and content items.
 * Each item lists typed details that name a media URL. These classes have no logic, only settable
 * properties.
 */
using System.Collections.Generic;

namespace Britelix.Applications.QuickReply.FileManage
{
    public class ApiFileResult
    {
        public int code { get; set; }
        public string message { get; set; }
        public FileContentDto data { get; set; }
    }

    public class FileContentDto
    {
        public string merchant_id { get; set; }
        public int c_id { get; set; }
        public List<categorys> categorys { get; set; }
        public string categorys_path { get; set; }
        public List<FileContentSubDto> contents { get; set; }
    }

    public class categorys
    {
        public int id { get; set; }
        /// <summary>
        /// A plain array, so it stays null unless a value is assigned.
        /// </summary>
        public int[] c_ids { get; set; }
        public int add_by { get; set; }
        public string c_name { get; set; }
    }

    public class FileContentSubDto
    {
        public int id { get; set; }
        public int c_id { get; set; }
        public string title { get; set; }
        public int use_count { get; set; }
        public List<DetailListDto> detailList { get; set; }
    }

    public class DetailListDto
    {
        public int type { get; set; }
        public DetailsDto details { get; set; }
    }

    public class DetailsDto
    {
        public string name { get; set; }
        public string mediaUrl { get; set; }
    }
}
