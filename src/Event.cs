 
/*
 * Declares the merge status values and the delegate types that notify listeners of tag, card,
 * model and status changes.
 */
namespace AddressBook
{
    public enum MergeStatus { SAME, LEFT, RIGHT, CONFLICT }
    public delegate void StatusChangeHandler(MergeStatus status);
}
namespace AddressBook.Models
{
    public delegate void GroupHandler(Tag tag);
    public delegate void CardHandler(VCard card);
 
    public delegate void ModelChangedHandler();
    public delegate string ToStringHandler(object o);
    public delegate void InvokeHandler(CardHandler handler, VCard card);
}
