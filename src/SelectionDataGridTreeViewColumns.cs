namespace torneTec.PlatformObjects.Common.Enums
{
    /// <summary>
    /// The columns of the GSI2 interface selection, in the order in which they are added.
    /// </summary>
    public enum SelectionDataGridTreeViewColumns
    {
        Name,
        IPAddress,
        HostName,
        Protocol,
        SerialNumber
    }

    /// <summary>
    /// The images of the GSI2 interface selection, in the order of its image list.
    /// </summary>
    public enum Images
    {
        GSI2,
        Port
    }
}
