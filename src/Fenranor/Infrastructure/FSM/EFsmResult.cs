/*
 * Result of a flow: waiting, running or ended, each with a Description attribute for display text.
 */
using System.ComponentModel;

namespace Fenranor.Infrastructure.FSM
{
    /// <summary>
    /// 流程结果
    /// </summary>
    public enum EFsmResult
    {
        [Description("等待中")]
        Waiting,
        [Description("運行中")]
        Running,
        [Description("已結束")]
        Ended,
    }
}
