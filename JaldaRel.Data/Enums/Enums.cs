namespace JaldaRel.Data.Enums
{
    public enum LogErrorTypes
    {
        Error,
        Exception,
        Warning,
        Information,
        DevDebug
    }

    public enum SplitTypes
    {
        Auto,
        Date,
        OutlookAccount,
        SelectedFolders,
        Size
    }

    public enum IntervalTypes
    {
        Days,
        Weeks,
        Months,
        Years
    }

    public enum SizeTypes
    {
        MB,
        GB
    }

    /// <summary>
    /// Default folder a folder stands for; Other is any folder that is none of them.
    /// </summary>
    public enum RestrictionFolderType
    {
        DefaultMail,
        Tasks,
        Calendar,
        Sent,
        Drafts,
        Deleted,
        Outbox,
        Contacts,
        Notes,
        Journal,
        Other
    }

    public enum ProgressStatus
    {
        Collecting,
        Moving,
        Cleanup
    }

    public enum SplitSelectedFoldersSplitTypes
    {
        SplitByFolders,
        KeepFolderStructure
    }

    public enum ActivationStatus
    {
        Activated,
        Trial,
        Invalid,
        Expired
    }

    /// <summary>
    /// MAPI property types, the low word of a property tag.
    /// </summary>
    public enum MapiType
    {
        PT_SYSTIME = 0x0040
    }
}
