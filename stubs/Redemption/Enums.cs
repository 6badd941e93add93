// Stand-in for the Outlook MAPI library "Redemption": the enumerations its callers use.
namespace Redemption
{
    public enum rdoStoreType
    {
        olStoreDefault = 1,
        olStoreUnicode = 2,
        olStoreANSI = 3
    }

    public enum rdoDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13,
        olFolderDrafts = 16
    }

    /// <summary>
    /// Lists four MAPI restriction kinds; RES_NOT, RES_CONTENT and others are absent here.
    /// </summary>
    public enum RestrictionKind
    {
        RES_AND = 0,
        RES_OR = 1,
        RES_PROPERTY = 4,
        RES_EXIST = 8
    }

    public enum PropsRelop
    {
        RELOP_LT = 0,
        RELOP_LE = 1,
        RELOP_GT = 2,
        RELOP_GE = 3,
        RELOP_EQ = 4,
        RELOP_NE = 5
    }
}
