/*
 * Declares two enums whose members count from 0 in order, so olFormatHTML is 2.
 */
namespace welvitec.Core.Redemption
{
public enum OlBodyFormat
{
    olFormatUnspecified,
    olFormatPlain,
    olFormatHTML,
    olFormatRichText,
}

public enum OlItemType
{
    olMailItem,
    olAppointmentItem,
    olContactItem,
    olTaskItem,
    olJournalItem,
    olNoteItem,
    olPostItem,
    olDistributionListItem,
}
}
