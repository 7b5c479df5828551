/*
 * Numbers contact changes from one, so zero matches no member.
 */
namespace welvitec.ECOPlatform.Core.ContactSourceNotifications
{
    public enum ContactActionType
    {
        Add = 1,
        Update = 2,
        Delete = 3
    }
}
