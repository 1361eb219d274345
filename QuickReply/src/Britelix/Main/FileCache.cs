/*
 * Stores one object of type T as JSON in a file named after the cache name plus ".data" in the
 * application data folder. For example, "config" maps to BaseDirectory + "config.data". GetCache
 * returns default(T), which is null for reference types, when the file is missing. SetCache
 * overwrites the whole file.
 */
using Britelix.Core;
using Newtonsoft.Json;
using System.IO;

namespace Britelix.Main
{
    /// <summary>
    /// 文件缓存
    /// </summary>
    public class FileCache<T>
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        string _name { get; set; }
        public FileCache(string name)
        {
            _name = name;
        }
        public T GetCache()
        {
            var fileName = GlobalApp.BaseDirectory + _name + ".data";
            if (File.Exists(fileName))
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName));
            }
            return default(T);
        }
        public void SetCache(T data)
        {
            string json = JsonConvert.SerializeObject(data);
            using (StreamWriter w = File.CreateText(GlobalApp.BaseDirectory + _name + ".data"))
            {
                w.Write(json);
                w.Flush();
                w.Close();
                w.Dispose();
            }
        }
    }
}
