using AddressBook.CardEditor;
 
namespace AddressBook.Models
{
    /// <summary>
    /// Holds what turning a card into HTML takes: the card folder and the template.
    /// </summary>
    public class CardToHtml
    {
        private readonly SourceFactory dir;
        private readonly Template template;
 
        public CardToHtml(SourceFactory dir, Template template)
        {
            this.dir = dir;
            this.template = template;
        }
    }
}
