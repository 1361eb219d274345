/*
 * An Id paired with a flag for whether adsorption is on.
 */
namespace Britelix.Core
{
    /// <summary>
    /// 吸附项
    /// </summary>
    public class AdsorptionItem
    {
        public string Id { get; set; }

        public bool OpenAdsorption { get; set; }
    }
}
