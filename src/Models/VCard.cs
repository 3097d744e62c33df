/*
 * Maps a vCard file to a dictionary of typed field values keyed by FieldDef, with Address holding
 * the seven ADR components. A VCard wraps a RawVCard bound to an ISource. Load copies the
 * recognised raw fields into the dictionary, and Save writes them back, renames the source after
 * the formatted name and leaves the card clean. The first SetValue on a clean card snapshots the
 * current values into a ReadOnlyVCard, which Model.Save compares against to find tag changes;
 * MarkClean drops that snapshot. The raw card is held loaded only during these calls and is
 * unloaded afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
 
namespace AddressBook.Models
{
    /// <summary>
    /// Immutable postal address whose seven fields follow the component order of a vCard ADR value.
    /// </summary>
    public class Address
    {
        /// <summary>
        /// Every field is null, so IsEmpty is true for it; VCard seeds both address fields with it.
        /// </summary>
        public static readonly Address NullAddress =
            new Address(null, null, null, null, null);
 
        public readonly string PostOfficeAddress;
        public readonly string ExtendedAddress;
        public readonly string Street;
        public readonly string City;
        public readonly string State;
        public readonly string Zip;
        public readonly string Country;
 
        /// <summary>
        /// This short form leaves PostOfficeAddress and ExtendedAddress null.
        /// </summary>
        public Address(string street, string city, string state,
            string zip, string country)
        {
            Street = street;
            City = city;
            State = state;
            Zip = zip;
            Country = country;
        }
 
        public Address(string postOfficeAddress, string extendedAddress,
            string street, string city, string state, string zip, string country)
        {
            PostOfficeAddress = postOfficeAddress;
            ExtendedAddress = extendedAddress;
            Street = street;
            City = city;
            State = state;
            Zip = zip;
            Country = country;
        }
 
        /// <summary>
        /// Needs at least seven parts in ToArray order, or an IndexOutOfRangeException is thrown;
        /// Parse(a.ToArray()) yields an address equal to a.
        /// </summary>
        public static Address Parse(string[] parts)
        {
            return new Address(parts[0], parts[1], parts[2], parts[3], parts[4],
                parts[5], parts[6]);
        }
        public string[] ToArray()
        {
            return new string[] { PostOfficeAddress, ExtendedAddress,
                Street, City, State, Zip, Country };
        }
 
        /// <summary>
        /// Compares all seven parts with string ==, so null equals null but differs from an empty
        /// string.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Address)) return false;
            string[] parts = ToArray();
            string[] otherParts = ((Address)obj).ToArray();
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != otherParts[i]) return false;
            }
            return true;
        }
 
        /// <summary>
        /// Hashes Street only, which stays consistent with Equals because equal addresses share a
        /// Street; a null Street hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Street == null ? 0 : Street.GetHashCode();
        }
 
        /// <summary>
        /// True when every part is null or empty; Save sets the ADR values to null for such an
        /// address.
        /// </summary>
        public bool IsEmpty()
        {
            foreach (string part in ToArray())
            {
                if (!string.IsNullOrEmpty(part)) return false;
            }
            return true;
        }
 
        public string Format()
        {
            return string.Format("{0}\n{1}, {2} {3}\n{4}", Street, City, State, Zip, Country);
        }
 
        public override string ToString()
        {
            // Joins all seven parts with semicolons and writes nulls as empty, so NullAddress
            // prints as six semicolons.
            return string.Join(";", ToArray());
        }
    }
 
    /// <summary>
    /// Editable view of one card; enumerating it walks the value dictionary.
    /// </summary>
    public class VCard : IEnumerable<KeyValuePair<FieldDef, object>>
    {
        /// <summary>
        /// The three name fields aren't written as properties of their own; Save folds them into N.
        /// </summary>
        public static readonly FieldDef FIRST_NAME = FieldDef.Get("FIRST_NAME");
        public static readonly FieldDef MIDDLE_NAME = FieldDef.Get("MIDDLE_NAME");
        public static readonly FieldDef LAST_NAME = FieldDef.Get("LAST_NAME");
        public static readonly FieldDef FN = FieldDef.Get("FN");
        public static readonly FieldDef N = FieldDef.Get("N");
        public static readonly FieldDef TITLE = FieldDef.Get("TITLE");
        public static readonly FieldDef ROLE = FieldDef.Get("ROLE");
        public static readonly FieldDef COMPANY = FieldDef.Get("ORG");
        /// <summary>
        /// Parameters tell apart fields that share a property name, such as TEL with type=HOME or
        /// type=WORK; Load chooses between them by testing for these parameter strings.
        /// </summary>
        public static readonly FieldDef HOME_NUMBER = FieldDef.Get("TEL", "type=HOME");
        public static readonly FieldDef WORK_NUMBER = FieldDef.Get("TEL", "type=WORK");
        public static readonly FieldDef CELL_NUMBER = FieldDef.Get("TEL", "type=CELL");
        public static readonly FieldDef FAX_NUMBER = FieldDef.Get("TEL", "type=FAX");
        public static readonly FieldDef HOME_EMAIL = FieldDef.Get("EMAIL", "type=HOME", "type=INTERNET");
        public static readonly FieldDef WORK_EMAIL = FieldDef.Get("EMAIL", "type=WORK", "type=INTERNET");
        public static readonly FieldDef URL = FieldDef.Get("URL");
        public static readonly FieldDef HOME_ADDRESS = FieldDef.Get("ADR", "type=HOME", "type=pref");
        public static readonly FieldDef WORK_ADDRESS = FieldDef.Get("ADR", "type=WORK");
        public static readonly FieldDef BIRTHDAY = FieldDef.Get("BDAY");
        public static readonly FieldDef TAGS = FieldDef.Get("CATEGORY");
        public static readonly FieldDef YAHOO = FieldDef.Get("X-YAHOO");
        public static readonly FieldDef AIM = FieldDef.Get("X-AIM");
        public static readonly FieldDef MSN = FieldDef.Get("X-MSN");
        public static readonly FieldDef NOTE = FieldDef.Get("NOTE");
        /// <summary>
        /// Skipped by the Save loop because the Photo setter writes it to the file directly.
        /// </summary>
        public static readonly FieldDef PHOTO = FieldDef.Get("PHOTO", "BASE64");
 
        /// <summary>
        /// Snapshot of the values as they were before the first change since the card was last
        /// clean; null while the card is clean.
        /// </summary>
        public ReadOnlyVCard CopyOfOriginal;
        /// <summary>
        /// Raw field store for the card's source, loaded only for the duration of Load, Save and
        /// the Photo setter.
        /// </summary>
        private RawVCard card;
        private bool isLoaded = false;
        private bool isDirty = false;
        /// <summary>
        /// Seeded in the constructor with both addresses and the tag list, so readers such as Area
        /// and Tags get placeholder objects instead of null.
        /// </summary>
        private Dictionary<FieldDef, object> values = new Dictionary<FieldDef, object>();
 
        public string FirstName
        {
            get { return (string)GetValue(FIRST_NAME); }
            set { SetValue(FIRST_NAME, value); }
        }
 
        public string LastName
        {
            get { return (string)GetValue(LAST_NAME); }
            set { SetValue(LAST_NAME, value); }
        }
 
        public string MiddleName
        {
            get { return (string)GetValue(MIDDLE_NAME); }
            set { SetValue(MIDDLE_NAME, value); }
        }
 
        public string Role
        {
            get { return (string)GetValue(ROLE); }
            set { SetValue(ROLE, value); }
        }
 
        public string Company
        {
            get { return (string)GetValue(COMPANY); }
            set { SetValue(COMPANY, value); }
        }
 
        public string Note
        {
            get { return (string)GetValue(NOTE); }
            set { SetValue(NOTE, value); }
        }
 
        public StringList Tags
        {
            get { return (StringList)GetValue(TAGS); }
            set { SetValue(TAGS, value); }
        }
 
        public VCard()
            : this(new RawVCard())
        {
        }
 
        public VCard(ISource source)
            : this(new RawVCard(source))
        {
        }
 
        /// <summary>
        /// The cast selects the private RawVCard constructor, which seeds the defaults. The copy
        /// then gets a fresh source from the original's factory and a shallow copy of the values,
        /// so its Save and Delete act on that new source.
        /// </summary>
        protected VCard(VCard toCopy)
            : this((RawVCard)null)
        {
            card = new RawVCard(toCopy.card.Source.Factory.GetNewSource());
            values = new Dictionary<FieldDef, object>(toCopy.values);
        }
 
        private VCard(RawVCard card)
        {
            this.card = card;
 
            values[WORK_ADDRESS] = Address.NullAddress;
            values[HOME_ADDRESS] = Address.NullAddress;
            values[TAGS] = StringList.NullList;
        }
 
        /// <summary>
        /// A card counts as new until its source exists.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return !card.Source.Exists;
            }
        }
 
        /// <summary>
        /// Returns null for a field that was never set, e.g. a TITLE absent from the file.
        /// </summary>
        public object GetValue(FieldDef fieldName)
        {
            return values.ContainsKey(fieldName) ? values[fieldName] : null;
        }
 
        /// <summary>
        /// The snapshot is taken before the write, so CopyOfOriginal holds the value being
        /// replaced, and later calls reuse it until MarkClean. Loading from the raw card also goes
        /// through here, which is why Load ends with MarkClean.
        /// </summary>
        public virtual void SetValue(FieldDef field, object value)
        {
            if (!isDirty)
            {
                isDirty = true;
                CopyOfOriginal = new ReadOnlyVCard(this);
            }
            values[field] = value;
        }
 
        public string FormattedName
        {
            get
            {
                // With both parts present, they are joined and trimmed, e.g. Ann with an empty
                // last name gives Ann. With only one present, it is returned as is, and with
                // neither the result is null.
                if (FirstName != null && LastName != null)
                {
                    return (FirstName + " " + LastName).Trim();
                }
                return (FirstName != null) ? FirstName : LastName;
            }
        }
 
        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }
 
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }
        }
 
        /// <summary>
        /// Maps the home address to a region name by trying the city first, then the country, and
        /// for usa the two-letter state. E.g. city Portland gives seattle whatever the country,
        /// while city Dallas, country USA and state TX give texas; with no match the result is
        /// null.
        /// </summary>
        public string Area
        {
            get
            {
                const string USA = "usa";
                Address home = (Address)GetValue(HOME_ADDRESS);
                switch (Lower(home.City))
                {
                    case "boston":
                        return "boston";
                    case "portland":
                    case "seattle":
                        return "seattle";
                    case "austin":
                        return "austin";
                    case "el paso":
                        return "el paso";
                    case "oakland":
                    case "san francisco":
                        return "san francisco";
                    case "folsom":
                    case "sacramento":
                        return "sacramento";
                }
                switch (Lower(home.Country))
                {
                    case "canada":
                        return "canada";
                    case "argentina":
                    case "brazil":
                    case "colombia":
                        return "south america";
                    case "finland":
                    case "france":
                    case "germany":
                    case "spain":
                    case "belgium":
                    case "lithuania":
                    case "ukraine":
                        return "europe";
                    case "uk":
                        return "uk";
                    case "singapore":
                        return "asia";
                    case USA:
                        switch (Lower(home.State))
                        {
                            case "hi": return "hawaii";
                            case "ny": return "new york";
                            case "la": return "louisiana";
                            case "il": return "chicago";
                            case "co": return "denver";
                            case "ca": return "california";
                            case "fl": return "florida";
                            case "tx": return "texas";
                            case "or":
                            case "wa": return "seattle";
                        }
                        return null;
                    default:
                        return null;
                }
            }
        }
 
        /// <summary>
        /// Null-safe lowercasing so the Area switches match any capitalisation.
        /// </summary>
        private string Lower(string s)
        {
            return (s != null) ? s.ToLower() : null;
        }
 
        public Image Photo
        {
            get
            {
                // Decodes the stored bytes on each read, and returns null when no photo is set.
                byte[] bytes = (byte[])GetValue(PHOTO);
                return bytes == null ? null : Image.FromStream(new MemoryStream(bytes));
            }
            set
            {
                // Encodes the image as JPEG and writes it straight to the file through the raw
                // card. The value is stored directly rather than through SetValue, so the dirty
                // flag and the snapshot are left untouched.
                MemoryStream stream = new MemoryStream();
                value.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                card.Load();
                values[PHOTO] = card[PHOTO].Bytes = stream.ToArray();
                card.Save();
                card.Unload();
            }
        }
 
        /// <summary>
        /// Name of the source, which Save renames after the formatted name.
        /// </summary>
        public string Path
        {
            get
            {
                return card.Source.Name;
            }
        }
 
        public DateTime LastWriteTime
        {
            get
            {
                return card.Source.LastWriteTime;
            }
        }
 
        /// <summary>
        /// Does nothing for a new card, which has no file to read. Fields missing from the file
        /// keep their in-memory values, because the dictionary isn't cleared first.
        /// </summary>
        public virtual void Load()
        {
            if (IsNew) return;
            card.Load();
            isLoaded = true;
            InternalLoadFromRawVCard();
            MarkClean();
        }
 
        /// <summary>
        /// Copies each recognised raw field into values through SetValue, so the card is dirty
        /// afterwards until MarkClean. Unrecognised properties, and TEL, EMAIL or ADR fields with
        /// none of the listed types, are ignored.
        /// </summary>
        private void InternalLoadFromRawVCard()
        {
            foreach (RawVCard.Field field in card.Fields())
            {
                switch (field.Name)
                {
                    case "N":
                        // The N components are family, given and additional names, in that order;
                        // at least three are needed.
                        string[] n = field.Values;
                        SetValue(LAST_NAME, n[0]);
                        SetValue(FIRST_NAME, n[1]);
                        SetValue(MIDDLE_NAME, n[2]);
                        break;
                    case "TITLE":
                        SetValue(TITLE, field.Value);
                        break;
                    case "ROLE":
                        SetValue(ROLE, field.Value);
                        break;
                    case "ORG":
                        SetValue(COMPANY, field.Values[0]);
                        break;
                    case "TEL":
                        // WORK is tested before HOME, so a number tagged with both becomes the
                        // work number.
                        if (field.ContainsParameter("type=WORK"))
                            SetValue(WORK_NUMBER, field.Value);
                        else if (field.ContainsParameter("type=HOME"))
                            SetValue(HOME_NUMBER, field.Value);
                        else if (field.ContainsParameter("type=CELL"))
                            SetValue(CELL_NUMBER, field.Value);
                        else if (field.ContainsParameter("type=FAX"))
                            SetValue(FAX_NUMBER, field.Value);
                        break;
                    case "EMAIL":
                        if (field.ContainsParameter("type=WORK"))
                            SetValue(WORK_EMAIL, field.Value);
                        else if (field.ContainsParameter("type=HOME"))
                            SetValue(HOME_EMAIL, field.Value);
                        break;
                    case "URL":
                        SetValue(URL, field.Value);
                        break;
                    case "ADR":
                        if (field.ContainsParameter("type=WORK"))
                            SetValue(WORK_ADDRESS, Address.Parse(field.Values));
                        else if (field.ContainsParameter("type=HOME"))
                            SetValue(HOME_ADDRESS, Address.Parse(field.Values));
                        break;
                    case "BDAY":
                        SetValue(BIRTHDAY, BirthDate.Parse(field.Value));
                        break;
                    case "X-YAHOO":
                        SetValue(YAHOO, field.Value);
                        break;
                    case "X-AIM":
                        SetValue(AIM, field.Value);
                        break;
                    case "X-MSN":
                        SetValue(MSN, field.Value);
                        break;
                    case "CATEGORY":
                        SetValue(TAGS, StringList.Parse(field.Value));
                        break;
                    case "NOTE":
                        SetValue(NOTE, field.Value);
                        break;
                    case "PHOTO":
                        SetValue(PHOTO, field.Bytes);
                        break;
                }
            }
        }
 
        /// <summary>
        /// Loads the raw card, overwrites FN and N from the name properties, then writes every
        /// other field according to its FieldType. For example, an empty Address sets the ADR
        /// values to null, a BirthDate is written as yyyy-MM-dd and a StringList as its ToString
        /// text; field types not listed here are skipped.
        /// </summary>
        public virtual void Save()
        {
            card.Load();
 
            card[FN].Value = FormattedName;
            // Writes five N components: family, given and additional names, then an empty prefix
            // and suffix.
            card[N].Values = new string[] { LastName, FirstName, MiddleName, "", "" };
            foreach (KeyValuePair<FieldDef, object> kvp in values)
            {
                FieldDef field = kvp.Key;
                object value = kvp.Value;
                if (field != FIRST_NAME && field != MIDDLE_NAME &&
                        field != LAST_NAME && field != PHOTO)
                {
                    if (field.FieldType == typeof(string)) card[field].Value = (string)value;
                    else if (field.FieldType == typeof(Address)) card[field].Values =
                            (value == null || ((Address)value).IsEmpty()) ? null : ((Address)value).ToArray();
                    else if (field.FieldType == typeof(BirthDate)) card[field].Value =
                            value == null ? null : ((BirthDate)value).ToString("yyyy-MM-dd");
                    else if (field.FieldType == typeof(StringList)) card[field].Value = value.ToString();
                }
            }
            // The source takes the formatted name, e.g. Ann Lee becomes Ann Lee.vcf, and a card
            // with no name becomes empty.vcf.
            card.Source.Name = (!string.IsNullOrEmpty(FormattedName) ? FormattedName : "empty") + ".vcf";
            card.Save();
            MarkClean();
        }
 
        /// <summary>
        /// Drops the snapshot and the raw card's loaded fields but keeps values.
        /// </summary>
        private void MarkClean()
        {
            isDirty = false;
            CopyOfOriginal = null;
            card.Unload();
        }
 
        /**
         * Tests whether analogous fields have the same values.
         */
        public bool ExactlyMatches(VCard other)
        {
            // Equal counts plus a match for every key make the two key sets identical. Values are
            // compared with Object.Equals, so Address and string compare by content, while types
            // without an Equals override, such as byte arrays, compare by reference.
            if (values.Count != other.values.Count) return false;
            foreach (KeyValuePair<FieldDef, Object> kvp in values)
            {
                if (!other.values.ContainsKey(kvp.Key) ||
                   !Object.Equals(kvp.Value, other.values[kvp.Key])) return false;
            }
            return true;
        }
 
        /// <summary>
        /// Removes only the source; Model.DeleteCard handles tag membership.
        /// </summary>
        public virtual void Delete()
        {
            card.Source.Delete();
        }
 
        /// <summary>
        /// Splits one source into raw cards bound to targetDir and fills each card's values
        /// straight from its raw fields rather than through Load. Each result stays dirty, with a
        /// snapshot, until it is saved.
        /// </summary>
        public static List<VCard> LoadCards(ISource source, SourceFactory targetDir)
        {
            List<VCard> result = new List<VCard>();
 
            List<RawVCard> rawCards = RawVCard.LoadCards(source, targetDir);
            foreach (RawVCard rawCard in rawCards)
            {
                VCard card = new VCard(rawCard);
                card.InternalLoadFromRawVCard();
                result.Add(card);
            }
            return result;
        }
 
        /// <summary>
        /// Returns a copy bound to a fresh source from the same factory.
        /// </summary>
        public VCard Clone()
        {
            return new VCard(this);
        }
 
        /// <summary>
        /// Both enumerators walk the live dictionary rather than a copy.
        /// </summary>
        IEnumerator<KeyValuePair<FieldDef, object>>
            IEnumerable<KeyValuePair<FieldDef, object>>.GetEnumerator()
        {
            return values.GetEnumerator();
        }
 
        public IEnumerator GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }
}
