 
/*
 * Frozen snapshot of a card, built through VCard's copy constructor, whose value setter, Load,
 * Save and Delete all throw ReadOnlyException.
 */
namespace AddressBook.Models
{
    public class ReadOnlyVCard : VCard
    {
        public ReadOnlyVCard(VCard toCopy) : base(toCopy)
        {
        }
 
        /// <summary>
        /// Because this throws, the snapshot can never become dirty or take a snapshot of its own.
        /// </summary>
        public override void SetValue(FieldDef field, object value)
        {
            throw new System.Data.ReadOnlyException();
        }
 
        public override void Load()
        {
            throw new System.Data.ReadOnlyException();
        }
 
        public override void Save()
        {
            throw new System.Data.ReadOnlyException();
        }
 
        public override void Delete()
        {
            throw new System.Data.ReadOnlyException();
        }
    }
}
