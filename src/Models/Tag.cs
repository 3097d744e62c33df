using System.Collections.ObjectModel;
 
namespace AddressBook.Models
{
    /// <summary>
    /// A named set of cards. Computed tags (all cards, dragged cards) are not stored in any card.
    /// </summary>
    public class Tag : Collection<VCard>
    {
        private readonly string name;
        private readonly bool isComputedTag;
 
        public Tag(string name) : this(name, false)
        {
        }
 
        private Tag(string name, bool isComputedTag)
        {
            this.name = name;
            this.isComputedTag = isComputedTag;
        }
 
        /// <summary>
        /// A card is in a tag at most once.
        /// </summary>
        protected override void InsertItem(int index, VCard card)
        {
            if (!Contains(card)) base.InsertItem(index, card);
        }
 
        public static Tag AllCardsGroup()
        {
            return new Tag("All", true);
        }
 
        /// <summary>
        /// Carries dragged cards; it is never added to the model.
        /// </summary>
        public static Tag TemporaryGroup()
        {
            return new Tag("Dragged Cards", true);
        }
 
        public string Name
        {
            get { return name; }
        }
 
        public bool IsComputedTag
        {
            get { return isComputedTag; }
        }
    }
}
