using System;

namespace SeldaDex._0
{
    /// <summary>
    /// 退出程序时抛出的异常
    /// </summary>
    public class QuitException : Exception
    {
    }
}
