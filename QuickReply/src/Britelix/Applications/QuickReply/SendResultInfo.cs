/*
 * Wraps a single value of any type in Data, set at construction.
 */
namespace Britelix.Applications.QuickReply
{
    /// <summary>
    /// 返回给页面的结果
    /// </summary>
    public class SendResultInfo<T>
    {
        public SendResultInfo(T data)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}
