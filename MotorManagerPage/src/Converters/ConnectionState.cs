namespace MotorManagerPage.Converters
{
    /// <summary>
    /// Device connection states, from no connection through a finished write.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,   // 未连接
        Connected,       // 已连接
        Writing,      // 正在写入
        WriteComplete // 写入完成
    }
}
