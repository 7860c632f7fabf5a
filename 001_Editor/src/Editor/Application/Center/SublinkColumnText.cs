namespace Editor.Application.Center
{
    /// <summary>
    /// 子链页表头筛选的列键（CenterSublinkHelper 以成员名作筛选的列名；按表头文字找到的这些列表格没有，见 README）
    /// </summary>
    public enum SublinkColumnText
    {
        ServiceId,
        Clientname,
        OnlineStatus,
        DeviceType,
        PauseReason,
        Unit,
        Zipcode,
        Classification,
        Distance,
        Latitude,
        Longitude,
        CityCode,
        PauseColor,
        Address,
    }
}
