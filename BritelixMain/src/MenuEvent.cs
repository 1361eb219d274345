/*
 * Holds a static MenuClose callback that other code sets or invokes.
 */
using System;

namespace Britelix.Main
{
    /// <summary>
    /// 菜单事件
    /// </summary>
    public class MenuEvent
    {
        public static Action MenuClose;
    }
}
