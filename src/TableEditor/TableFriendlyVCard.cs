/*
 * Presents one VCard as plain string properties that a grid can bind to and edit. Every property
 * works through Card, which loads the card on first use, so wrappers cost little to create for a
 * whole list. Simple properties map to one VCard field each; address parts rebuild the whole home
 * or work Address, and tags and birthday convert between text and their own types.
 */
using AddressBook.Models;

namespace AddressBook.TableEditor {
    /// <summary>
    /// A wrapper class to expose the VCard one field at a time
    /// </summary>
	public class TableFriendlyVCard {
		/// <summary>
		/// Read through Card rather than directly, so the card is loaded first.
		/// </summary>
		VCard card;

        public TableFriendlyVCard(VCard card) {
            this.card = card;
        }

        /// <summary>
        /// Loads the card only while IsLoaded is false; later calls return it as is.
        /// </summary>
        public VCard Card {
            get {
                if(!card.IsLoaded)
                    card.Load();
                return card;
            }
        }

        /// <summary>
        /// Each simple property reads and writes one VCard field through GetString and Set.
        /// </summary>
        public string First {
            get { return GetString(VCard.FIRST_NAME); }
            set { Set(VCard.FIRST_NAME, value); }
        }

        public string Last {
            get { return GetString(VCard.LAST_NAME); }
            set { Set(VCard.LAST_NAME, value); }
        }

        public string Mobile {
            get { return GetString(VCard.CELL_NUMBER); }
            set { Set(VCard.CELL_NUMBER, value); }
        }

        public string Email {
            get { return GetString(VCard.HOME_EMAIL); }
            set { Set(VCard.HOME_EMAIL, value); }
        }

        public string HomeStreet {
            get { return HomeAddress.Street; }
            // Setting one part builds a new Address from the four current other parts plus the new
            // value and stores it whole, so with City X, setting HomeStreet keeps City X.
            set { HomeAddress = new Address(value, HomeAddress.City, HomeAddress.State, HomeAddress.Zip, HomeAddress.Country); }
        }

        public string HomeCity {
            get { return HomeAddress.City; }
            set { HomeAddress = new Address(HomeAddress.Street, value, HomeAddress.State, HomeAddress.Zip, HomeAddress.Country); }
        }

        public string HomeState {
            get { return HomeAddress.State; }
            set { HomeAddress = new Address(HomeAddress.Street, HomeAddress.City, value, HomeAddress.Zip, HomeAddress.Country); }
        }

        public string HomeZip {
            get { return HomeAddress.Zip; }
            set { HomeAddress = new Address(HomeAddress.Street, HomeAddress.City, HomeAddress.State, value, HomeAddress.Country); }
        }

        public string HomeCountry {
            get { return HomeAddress.Country; }
            set { HomeAddress = new Address(HomeAddress.Street, HomeAddress.City, HomeAddress.State, HomeAddress.Zip, value); }
        }

        public string Yahoo {
            get { return GetString(VCard.YAHOO); }
            set { Set(VCard.YAHOO, value); }
        }

        public string MSN {
            get { return GetString(VCard.MSN); }
            set { Set(VCard.MSN, value); }
        }

        public string AIM {
            get { return GetString(VCard.AIM); }
            set { Set(VCard.AIM, value); }
        }

        public string Tags {
            // Tags travel as text: StringList.ToString on read, StringList.Parse on write.
            get { return Card.Tags.ToString(); }
            set { Card.Tags = StringList.Parse(value); }
        }

        /// <summary>
        /// No setter, so the grid's Area column is read-only.
        /// </summary>
        public string Area {
            get { return Card.Area;  }
        }

        public string Birthday {
            // The field holds a BirthDate: null or empty text clears it, other text goes through
            // BirthDate.Parse, and reading gives its text or null.
            get { object ret = Get(VCard.BIRTHDAY); return ret != null ? ret.ToString() : null; }
            set { Set(VCard.BIRTHDAY, string.IsNullOrEmpty(value) ? null : BirthDate.Parse(value)); }
        }

        public string HomePage {
            get { return GetString(VCard.URL); }
            set { Set(VCard.URL, value); }
        }

        public string Title {
            get { return GetString(VCard.TITLE); }
            set { Set(VCard.TITLE, value); }
        }

        public string Role {
            get { return GetString(VCard.ROLE); }
            set { Set(VCard.ROLE, value); }
        }

        public string Company {
            get { return GetString(VCard.COMPANY); }
            set { Set(VCard.COMPANY, value); }
        }

        public string WorkNumber {
            get { return GetString(VCard.WORK_NUMBER); }
            set { Set(VCard.WORK_NUMBER, value); }
        }

        public string HomeNumber {
            get { return GetString(VCard.HOME_NUMBER); }
            set { Set(VCard.HOME_NUMBER, value); }
        }

        public string FaxNumber {
            get { return GetString(VCard.FAX_NUMBER); }
            set { Set(VCard.FAX_NUMBER, value); }
        }

        public string WorkEmail {
            get { return GetString(VCard.WORK_EMAIL); }
            set { Set(VCard.WORK_EMAIL, value); }
        }
        
        /// <summary>
        /// Work address parts follow the same rebuild rule as the home ones, on WORK_ADDRESS.
        /// </summary>
        public string WorkStreet {
            get { return WorkAddress.Street; }
            set { WorkAddress = new Address(value, WorkAddress.City, WorkAddress.State, WorkAddress.Zip, WorkAddress.Country); }
        }

        public string WorkCity {
            get { return WorkAddress.City; }
            set { WorkAddress = new Address(WorkAddress.Street, value, WorkAddress.State, WorkAddress.Zip, WorkAddress.Country); }
        }
        
        public string WorkState {
            get { return WorkAddress.State; }
            set { WorkAddress = new Address(WorkAddress.Street, WorkAddress.City, value, WorkAddress.Zip, WorkAddress.Country); }
        }

        public string WorkZip {
            get { return WorkAddress.Zip; }
            set { WorkAddress = new Address(WorkAddress.Street, WorkAddress.City, WorkAddress.State, value, WorkAddress.Country); }
        }

        public string WorkCountry {
            get { return WorkAddress.Country; }
            set { WorkAddress = new Address(WorkAddress.Street, WorkAddress.City, WorkAddress.State, WorkAddress.Zip, value); }
        }
        
        public string Note {
            get { return GetString(VCard.NOTE); }
            set { Set(VCard.NOTE, value); }
        }

        /// <summary>
        /// Goes through Card, so reading any field loads the card first.
        /// </summary>
        private object Get(FieldDef field) {
            return Card.GetValue(field);
        }
        
        private string GetString(FieldDef field) {
            // The cast requires the field to hold a string or null; any other stored type throws
            // InvalidCastException.
            return (string)Get(field);
        }

        /// <summary>
        /// Whole home address as stored on the card; the part properties read it on each get and
        /// replace it on each set.
        /// </summary>
        private Address HomeAddress {
            get { return (Address)Card.GetValue(VCard.HOME_ADDRESS); }
            set { Card.SetValue(VCard.HOME_ADDRESS, value); }
        }

        private Address WorkAddress {
            get { return (Address)Card.GetValue(VCard.WORK_ADDRESS); }
            set { Card.SetValue(VCard.WORK_ADDRESS, value); }
        }

        /// <summary>
        /// Public, so callers can write any card field, including ones no property here exposes.
        /// </summary>
        public void Set(FieldDef field, object value) {
            Card.SetValue(field, value);
        }
    }
}
