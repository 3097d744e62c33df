 
/*
 * Contract for an editor control that exposes a settable value, accepts focus changes and reports
 * activation.
 */
namespace AddressBook.CardEditor
{
    public delegate void Activated(bool active);
    public interface IMappableControl
    {
        event Activated Activated;
        object Value { get; set; }
        void SetFocused(bool focused);
    }
}
